-- Workstations (DE_POS_StationMacIP) for RegisterWorkstationService of 014: shop 1 has four audited, enabled POS
-- stations (licence group 1) and one forbidden: a registration is counted against the five a group of the trial.
CREATE TABLE IF NOT EXISTS POS_StationMacIP (FID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FCREATEORGID BIGINT,
  FUSEORGID BIGINT, FDEVICEID VARCHAR(100), FDEVICENAME VARCHAR(100), FDEVICTYPE VARCHAR(10), FAPPLICATIONTYPE VARCHAR(10),
  HOSTMACIP VARCHAR(100), FLICENSEGROUP VARCHAR(10), FDOCUMENTSTATUS CHAR(1), FFORBIDSTATUS CHAR(1));
DELETE FROM POS_StationMacIP;
INSERT INTO POS_StationMacIP (FID, FNUMBER, FCREATEORGID, FUSEORGID, FDEVICEID, FAPPLICATIONTYPE, FLICENSEGROUP, FDOCUMENTSTATUS, FFORBIDSTATUS)
  VALUES (1, '01', 1, 1, 'M01', '1', '1', 'C', 'A'), (2, '02', 1, 1, 'M02', '1', '1', 'C', 'A'), (3, '03', 1, 1, 'M03', '2', '1', 'C', 'A'),
  (4, '04', 1, 1, 'M04', '1', '1', 'C', 'A'), (5, '05', 1, 1, 'M05', '1', '1', 'C', 'B');
