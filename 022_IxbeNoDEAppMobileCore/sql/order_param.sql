-- Tables the mobile order parameter service (OrderParamService) reads and writes: each shop's
-- mobile ordering parameters (one row per organisation; switches '1'/'0', the price and unit
-- bill lists as text, the WeChat public account and the deduction organisation as ids, the day
-- online payment was first turned on), the organisations and their names, and the store order
-- accounts (an organisation that made one has one).
DROP TABLE IF EXISTS T_MOB_OrderParam, T_ORG_ORGANIZATIONS, T_ORG_ORGANIZATIONS_L, T_SCMS_StoreOrderAccount;
CREATE TABLE T_MOB_OrderParam (FORGID BIGINT NOT NULL PRIMARY KEY, FShowImage CHAR(1), FShowPrice CHAR(1),
  FSellOut CHAR(1), FShowEntryNote CHAR(1), FPriceChanged CHAR(1), FAllowModifyUnit CHAR(1),
  FDisallowRemoveEntryRow CHAR(1), FAllowNoPicWhenReturn CHAR(1), FShowPriceBills VARCHAR(255),
  FAllowModifyUnitBills VARCHAR(255), FPAYONLINE CHAR(1) NOT NULL DEFAULT '0', FWXPayment CHAR(1),
  FAliPayment CHAR(1), FOfflinetransfer CHAR(1), FWXPublicId BIGINT, FAccountDeductionOrgId BIGINT,
  FFIRSTENABLEPAYONLINEDATE DATETIME NULL);
CREATE TABLE T_ORG_ORGANIZATIONS (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80),
  FFORBIDSTATUS CHAR(1), FDOCUMENTSTATUS CHAR(1), FORGFUNCTIONS VARCHAR(255), FACCTORGTYPE VARCHAR(10));
CREATE TABLE T_ORG_ORGANIZATIONS_L (FORGID bigint NOT NULL, FLOCALEID int NOT NULL, FNAME varchar(80),
  FPKID BIGINT, PRIMARY KEY (FORGID, FLOCALEID));
CREATE TABLE T_SCMS_StoreOrderAccount (FID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FCREATEORGID BIGINT,
  FOPENINGDEPARTMENT BIGINT, FDOCUMENTSTATUS CHAR(1), FFORBIDSTATUS CHAR(1));
