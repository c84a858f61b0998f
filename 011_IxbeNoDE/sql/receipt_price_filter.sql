-- The receiving organisations the material receipt price report's filter (BosHost's
-- DE_ReceiptPriceRptFilter) looks its multi-select FRecvOrgList up in: id, number and name.
DROP TABLE IF EXISTS T_ORG_Organizations;
CREATE TABLE T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80),
  FFORBIDSTATUS CHAR(1), FDOCUMENTSTATUS CHAR(1), FORGFUNCTIONS VARCHAR(255), FACCTORGTYPE VARCHAR(10));
INSERT INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME) VALUES (1, 'S001', 'Demo shop'), (2, 'S002', 'Second shop');
