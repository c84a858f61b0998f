-- Organisations the CRM report filters (BosHost's DE_CRM_CardActiveFilter) offer in their
-- organisation fields: id, number and name.
CREATE TABLE IF NOT EXISTS T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30),
  FNAME VARCHAR(80), FFORBIDSTATUS CHAR(1), FDOCUMENTSTATUS CHAR(1), FORGFUNCTIONS VARCHAR(255),
  FACCTORGTYPE VARCHAR(10));
REPLACE INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME) VALUES (1, 'S001', 'Demo shop'), (2, 'S002', 'Second shop');
