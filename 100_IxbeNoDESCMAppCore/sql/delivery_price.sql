-- What 100's PriceService.GetDeliveryPrice reads besides 033's ask-goods data (033's sql/ask_goods.sql,
-- run first: shop 1, central kitchen 2, price list 501 for rice 3001 at 56.5 a bag with tax): the lots
-- a row's lot number is looked up in (none here).
CREATE TABLE IF NOT EXISTS T_BD_LOTMASTER (FLOTID BIGINT NOT NULL PRIMARY KEY, FMASTERID BIGINT, FNUMBER VARCHAR(80),
  FMATERIALID BIGINT, FUSEORGID BIGINT, FBIZTYPE INT);
