-- The POS tables the POS web services write in a data centre's database: the clear-machine counts a
-- workstation reports per table and per shift (one row per shop, day, station and shift).
CREATE TABLE IF NOT EXISTS POS_TrunEndTableCount (
  FShopID varchar(20) NOT NULL, FShopDay varchar(20) NOT NULL, FTableName varchar(80) NOT NULL, FMorecont bigint NOT NULL,
  FStationNo varchar(20) NOT NULL, FIsEndDay varchar(1), FRecordCount bigint, FOperateDate varchar(30),
  PRIMARY KEY (FShopID, FShopDay, FTableName, FMorecont, FStationNo));
CREATE TABLE IF NOT EXISTS POS_TrunEndDataCount (
  FShopID varchar(20) NOT NULL, FShopDay varchar(20) NOT NULL, FStationNo varchar(20) NOT NULL, FMorecont bigint NOT NULL,
  FIsEndDay varchar(1), FBillAmt decimal(23,10), FServerAmt decimal(23,10), FDiscAmt decimal(23,10), FKindAmt decimal(23,10),
  FPayAmt decimal(23,10), FOperateDate varchar(30),
  PRIMARY KEY (FShopID, FShopDay, FStationNo, FMorecont));
