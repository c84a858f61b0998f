-- What the business status report (BusinessStatusReport_New) reads: the shops (organisations the
-- filter form looks its multi-select shops up in), the POS day totals per shop and business day,
-- and the day's takings per payment method. Sample data: shop 101 on 1 and 2 March 2024 (the
-- report's range), the same shop on 1 April and shop 102 in March (both outside the filter).
CREATE TABLE IF NOT EXISTS T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30),
  FNAME VARCHAR(80), FFORBIDSTATUS CHAR(1), FDOCUMENTSTATUS CHAR(1), FORGFUNCTIONS VARCHAR(255),
  FACCTORGTYPE VARCHAR(10));
REPLACE INTO T_ORG_Organizations (FORGID, FNUMBER, FNAME) VALUES (101, 'S101', 'Riverside'), (102, 'S102', 'Station');

CREATE TABLE IF NOT EXISTS POS_BILL_SHOPDAY (
  FShopID BIGINT NOT NULL, FShopDay DATETIME NOT NULL,
  FBillNum INT DEFAULT 0, FBillAmt DECIMAL(23,10) DEFAULT 0, FPeopleCount INT DEFAULT 0,
  FGiveCount INT DEFAULT 0, FGiveAmount DECIMAL(23,10) DEFAULT 0, FCancelCount INT DEFAULT 0, FCancelAmount DECIMAL(23,10) DEFAULT 0,
  FMealsCount INT DEFAULT 0, FMealsAmount DECIMAL(23,10) DEFAULT 0, FSalesSumQty DECIMAL(23,10) DEFAULT 0,
  FDiscardCount INT DEFAULT 0, FDiscardAmount DECIMAL(23,10) DEFAULT 0, FReturnCount INT DEFAULT 0, FReturnAmount DECIMAL(23,10) DEFAULT 0,
  FBreakfastCount INT DEFAULT 0, FLunchCount INT DEFAULT 0, FSupperCount INT DEFAULT 0,
  FEatInCount INT DEFAULT 0, FTakeOutCount INT DEFAULT 0, FBesidesCount INT DEFAULT 0,
  FBreakfastAmount DECIMAL(23,10) DEFAULT 0, FLunchAmount DECIMAL(23,10) DEFAULT 0, FSupperAmount DECIMAL(23,10) DEFAULT 0,
  FEatInAmount DECIMAL(23,10) DEFAULT 0, FTakeOutAmount DECIMAL(23,10) DEFAULT 0, FBesidesAmount DECIMAL(23,10) DEFAULT 0,
  FPresentAmount DECIMAL(23,10) DEFAULT 0, FRealFillingAmount DECIMAL(23,10) DEFAULT 0, FEarlyAndAmount DECIMAL(23,10) DEFAULT 0,
  FMoreLateAmount DECIMAL(23,10) DEFAULT 0, FShortageAmount DECIMAL(23,10) DEFAULT 0, FReplenishingTheFund DECIMAL(23,10) DEFAULT 0,
  FShouldSaveAmount DECIMAL(23,10) DEFAULT 0, FRealitySaveAmount DECIMAL(23,10) DEFAULT 0, FDayDiffAmount DECIMAL(23,10) DEFAULT 0,
  FRealitySumAmount DECIMAL(23,10) DEFAULT 0,
  PRIMARY KEY (FShopID, FShopDay));
DELETE FROM POS_BILL_SHOPDAY WHERE FShopID IN (101, 102);
INSERT INTO POS_BILL_SHOPDAY (FShopID, FShopDay, FBillNum, FBillAmt, FPeopleCount, FBreakfastAmount, FLunchAmount, FSupperAmount, FTakeOutAmount, FBesidesAmount, FEatInAmount) VALUES
  (101, '2024-03-01', 3, 600, 10, 150, 240, 210, 60, 0, 540),
  (101, '2024-03-02', 2, 400, 6, 100, 160, 140, 40, 0, 360),
  (101, '2024-04-01', 7, 5000, 20, 0, 5000, 0, 0, 0, 5000),
  (102, '2024-03-01', 9, 9999, 30, 0, 0, 9999, 0, 0, 9999);

CREATE TABLE IF NOT EXISTS POS_BILL_PAYDATA (FShopID BIGINT NOT NULL, FShopDate DATETIME NOT NULL, FPaymentId VARCHAR(30) NOT NULL, FPaymentName VARCHAR(80), FBillAmt DECIMAL(23,10) DEFAULT 0, FPayCount INT DEFAULT 0);
DELETE FROM POS_BILL_PAYDATA WHERE FShopID IN (101, 102);
INSERT INTO POS_BILL_PAYDATA (FShopID, FShopDate, FPaymentId, FPaymentName, FBillAmt, FPayCount) VALUES
  (101, '2024-03-01', 'CASH', 'Cash', 250, 2), (101, '2024-03-01', 'CARD', 'Card', 350, 1), (101, '2024-03-02', 'CASH', 'Cash', 400, 2);
