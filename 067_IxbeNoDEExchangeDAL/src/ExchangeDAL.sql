-- Tables the exchange's DAL (src/) and the queue consumer read and write, in plain MariaDB form.
-- Task lists: one row per task step; the upload/download jobs find their steps by Ftask_ID.
-- Ftask_IsForbid is compared with "0", so it is a number.
CREATE TABLE IF NOT EXISTS T_DE_ExchangeDataDTS (
  Ftask_ID INT NOT NULL,
  Ftask_Seq INT NOT NULL,
  Ftask_Table VARCHAR(100) NOT NULL,
  Ftask_Table_Name VARCHAR(100) NULL,
  Ftask_Table_PK VARCHAR(255) NOT NULL,
  Ftask_Action VARCHAR(20) NOT NULL,
  Ftask_Sql TEXT NULL,
  Ftask_IsForbid INT NOT NULL DEFAULT 0,
  Ftask_Discription VARCHAR(255) NULL,
  Ftask_Target_Type VARCHAR(50) NULL,
  PRIMARY KEY (Ftask_ID, Ftask_Seq)
);

CREATE TABLE IF NOT EXISTS T_DE_ExchangeDataDTS_V2 LIKE T_DE_ExchangeDataDTS;

CREATE TABLE IF NOT EXISTS T_DE_ExchangeExceptionLog (
  FID INT AUTO_INCREMENT PRIMARY KEY,
  FShopID VARCHAR(50) NULL,
  FExTime DATETIME NULL,
  FExMsg TEXT NULL,
  FExType VARCHAR(100) NULL
);

-- The POS bill upload (UpBillDataV2, task 103 = POS_Bill_UP) merges these seven tables by the
-- keys given here (PosBillDBMerge needs a step with action "Other" for each).
INSERT IGNORE INTO T_DE_ExchangeDataDTS_V2 (Ftask_ID, Ftask_Seq, Ftask_Table, Ftask_Table_PK, Ftask_Action, Ftask_IsForbid, Ftask_Discription, Ftask_Target_Type) VALUES
  (103, 1, 'POS_BILLINFO', 'BILLID', 'Other', 0, 'POS bill info', 'POS'),
  (103, 2, 'POS_BILL', 'BILLID', 'Other', 0, 'POS bill', 'POS'),
  (103, 3, 'POS_BILLFOOD', 'ORDERID', 'Other', 0, 'POS bill food', 'POS'),
  (103, 4, 'POS_BILLFOODFEEL', 'FEELID', 'Other', 0, 'POS bill food taste', 'POS'),
  (103, 5, 'POS_BILLINVOICE', 'INVID', 'Other', 0, 'POS bill invoice', 'POS'),
  (103, 6, 'POS_BILLSTATE', 'BILLSTATEID', 'Other', 0, 'POS bill state', 'POS'),
  (103, 7, 'POS_BILLBALANCE', 'BLNCID', 'Other', 0, 'POS bill payment', 'POS');
