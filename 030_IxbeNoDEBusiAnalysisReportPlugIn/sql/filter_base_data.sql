-- What the business analysis report filters (030) look up in their tries: organisations (id, number,
-- name, functions: 101 sales, 103 stock) and the distribution routes of distribution organisation 1 (route 10 audited and in use,
-- route 11 still a draft).
CREATE TABLE IF NOT EXISTS T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30),
  FNAME VARCHAR(80), FFORBIDSTATUS CHAR(1), FDOCUMENTSTATUS CHAR(1), FORGFUNCTIONS VARCHAR(255),
  FACCTORGTYPE VARCHAR(10));
REPLACE INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME, FORGFUNCTIONS) VALUES (1, 'S001', 'Demo shop', '101,103'), (2, 'S002', 'Second shop', '101');
CREATE TABLE IF NOT EXISTS t_SCMS_DistributeRoute (FID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30),
  FNAME VARCHAR(80), FDistributeOrgId BIGINT, FDocumentStatus CHAR(1), FForbidStatus CHAR(1));
REPLACE INTO t_SCMS_DistributeRoute (FID, FNUMBER, FNAME, FDistributeOrgId, FDocumentStatus, FForbidStatus) VALUES
  (10, 'PSLX01', 'North line', 1, 'C', 'A'), (11, 'PSLX02', 'South line', 1, 'A', 'A');
-- The food sales goods application filter's schemes (the host's saved filter schemes, S0 the default)
-- and the scheme user 100001 keeps as his own (the product's t_cd_FoodApplyGoodsFilter).
CREATE TABLE IF NOT EXISTS t_host_filterscheme (FSCHEMEID VARCHAR(36) NOT NULL PRIMARY KEY, FFORMID VARCHAR(100), FNAME VARCHAR(100), FSEQ INT);
REPLACE INTO t_host_filterscheme (FSCHEMEID, FFORMID, FNAME, FSEQ) VALUES
  ('S0', 'DE_BA_FoodApplyGoodsFilter', 'Default scheme', 0), ('S1', 'DE_BA_FoodApplyGoodsFilter', 'Weekday lunch', 1);
CREATE TABLE IF NOT EXISTS t_cd_FoodApplyGoodsFilter (FID VARCHAR(36), FSCHEMEID VARCHAR(36), FUSERID BIGINT);
DELETE FROM t_cd_FoodApplyGoodsFilter WHERE FUSERID = 100001;
INSERT INTO t_cd_FoodApplyGoodsFilter (FID, FSCHEMEID, FUSERID) VALUES ('1', 'S1', 100001);
