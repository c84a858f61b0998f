-- The bill sources of the catering stock receipt and issue reports (RegisterRptBill reads them by
-- report type): stock count gains and losses, the allot receipt and the damage out-stock bill.
CREATE TABLE IF NOT EXISTS T_BAS_UPDATESTOCKRPTSET (
  FRPTTYPE VARCHAR(50) NOT NULL DEFAULT ' ',
  FBILLFORMID VARCHAR(50) NOT NULL DEFAULT ' ',
  FCLASSNAME VARCHAR(255) NOT NULL DEFAULT ' '
);
DELETE FROM T_BAS_UPDATESTOCKRPTSET WHERE FRPTTYPE IN ('DE_BA_TalnovelStockSummaryRpt', 'DE_BA_TalnovelDetailRpt');
INSERT INTO T_BAS_UPDATESTOCKRPTSET (FRPTTYPE, FBILLFORMID, FCLASSNAME) VALUES
  ('DE_BA_TalnovelStockSummaryRpt', 'STK_StockCountGain', ' '), ('DE_BA_TalnovelStockSummaryRpt', 'STK_StockCountLoss', ' '),
  ('DE_BA_TalnovelStockSummaryRpt', 'DE_SCMS_ALLOTRECEIPT', ' '), ('DE_BA_TalnovelStockSummaryRpt', 'DE_SCMH_DamageOutStock', ' '),
  ('DE_BA_TalnovelDetailRpt', 'STK_StockCountGain', ' '), ('DE_BA_TalnovelDetailRpt', 'STK_StockCountLoss', ' '),
  ('DE_BA_TalnovelDetailRpt', 'DE_SCMS_ALLOTRECEIPT', ' '), ('DE_BA_TalnovelDetailRpt', 'DE_SCMH_DamageOutStock', ' ');
