-- Base data the mobile reports' filter form (BosHost's DE_MobileRptFilter) looks its multi-select
-- organisations and departments up in: id, number and name.
CREATE TABLE IF NOT EXISTS T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80));
CREATE TABLE IF NOT EXISTS T_BD_DEPARTMENT (FDEPTID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80));
REPLACE INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME) VALUES (1, 'S001', 'Demo shop'), (2, 'S002', 'Second shop');
REPLACE INTO T_BD_DEPARTMENT (FDEPTID, FNUMBER, FNAME) VALUES (11, 'D01', 'Front of house');
