-- What the flow audit validators and flow records read: each store's mobile order parameters
-- (online payment on, and since when) and the organisations.
CREATE TABLE IF NOT EXISTS T_MOB_OrderParam (FORGID BIGINT NOT NULL PRIMARY KEY, FShowImage CHAR(1),
  FShowPrice CHAR(1), FSellOut CHAR(1), FShowEntryNote CHAR(1), FPriceChanged CHAR(1),
  FAllowModifyUnit CHAR(1), FDisallowRemoveEntryRow CHAR(1), FAllowNoPicWhenReturn CHAR(1),
  FShowPriceBills VARCHAR(255), FAllowModifyUnitBills VARCHAR(255), FPAYONLINE CHAR(1) NOT NULL DEFAULT '0',
  FWXPayment CHAR(1), FAliPayment CHAR(1), FOfflinetransfer CHAR(1), FWXPublicId BIGINT,
  FAccountDeductionOrgId BIGINT, FFIRSTENABLEPAYONLINEDATE DATETIME NULL);
CREATE TABLE IF NOT EXISTS T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30),
  FNAME VARCHAR(80), FFORBIDSTATUS CHAR(1), FDOCUMENTSTATUS CHAR(1), FORGFUNCTIONS VARCHAR(255),
  FACCTORGTYPE VARCHAR(10));
