-- Electronic scale records (JALMEREN_ElectronicScaleData) whose bills were made (execute status 1);
-- un-auditing one (ElecScaleDataUnAudit) sets it back to 0.
DROP TABLE IF EXISTS T_TALNOVEL_ElecScaleData;
CREATE TABLE T_TALNOVEL_ElecScaleData (FID BIGINT NOT NULL PRIMARY KEY, FBillNo VARCHAR(80), FOrgID BIGINT,
  FSourceID BIGINT, FSourceBillNo VARCHAR(80), FSourceBillID VARCHAR(36), FCreatedBillID VARCHAR(36),
  FCreatedBillType VARCHAR(36), FDocumentStatus CHAR(1), FCreateStatus CHAR(1), FExecuteStatus CHAR(1));
INSERT INTO T_TALNOVEL_ElecScaleData (FID, FBILLNO, FEXECUTESTATUS) VALUES (1, 'DZC0001', '1'), (2, 'DZC0002', '1');
