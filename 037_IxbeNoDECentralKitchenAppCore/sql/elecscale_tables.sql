-- Tables the electronic scale service (ElecScaleDataService) reads and writes: the scale records
-- (source form and bill, the form and bill type they make, audit, create and execute status) and
-- their entries.
CREATE TABLE IF NOT EXISTS T_TALNOVEL_ElecScaleData (FID BIGINT NOT NULL PRIMARY KEY, FBillNo VARCHAR(80),
  FOrgID BIGINT, FSourceID BIGINT, FSourceBillNo VARCHAR(80), FSourceBillID VARCHAR(36),
  FCreatedBillID VARCHAR(36), FCreatedBillType VARCHAR(36), FDocumentStatus CHAR(1), FCreateStatus CHAR(1),
  FExecuteStatus CHAR(1));
CREATE TABLE IF NOT EXISTS T_TALNOVEL_ElecScaleDataEntry (FEntryID BIGINT NOT NULL PRIMARY KEY, FID BIGINT, FSrcEntryID BIGINT, FQty DECIMAL(23,10), FBaseQty DECIMAL(23,10), FStockBaseQty DECIMAL(23,10));
