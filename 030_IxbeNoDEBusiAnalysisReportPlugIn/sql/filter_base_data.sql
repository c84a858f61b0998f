-- What the business analysis report filters (030) look up in their tries: organisations (id, number,
-- name) and the distribution routes of distribution organisation 1 (route 10 audited and in use,
-- route 11 still a draft).
CREATE TABLE IF NOT EXISTS T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80));
ALTER TABLE T_ORG_Organizations ADD COLUMN IF NOT EXISTS FNAME VARCHAR(80);
REPLACE INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME) VALUES (1, 'S001', 'Demo shop'), (2, 'S002', 'Second shop');
CREATE TABLE IF NOT EXISTS t_SCMS_DistributeRoute (FID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80),
  FDistributeOrgId BIGINT, FDocumentStatus CHAR(1), FForbidStatus CHAR(1));
REPLACE INTO t_SCMS_DistributeRoute (FID, FNUMBER, FNAME, FDistributeOrgId, FDocumentStatus, FForbidStatus) VALUES
  (10, 'PSLX01', 'North line', 1, 'C', 'A'), (11, 'PSLX02', 'South line', 1, 'A', 'A');
