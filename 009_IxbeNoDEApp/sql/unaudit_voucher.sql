-- 009's unaudit voucher control on POS sales bills (DE_POSSalesBill): bill 100001's business voucher
-- has not gone on to a general ledger voucher (it is deleted along), bill 100002's has (refused).
CREATE TABLE IF NOT EXISTS T_TALNOVEL_POSSalesBill (FID BIGINT PRIMARY KEY, FBILLNO VARCHAR(80));
CREATE TABLE IF NOT EXISTS t_bas_Voucher (FVOUCHERID BIGINT PRIMARY KEY, FBILLNO VARCHAR(80), FSourceBillKey VARCHAR(100),
  FSourceBillID BIGINT, FSOURCEBILLNO VARCHAR(80), FGlVoucherID BIGINT);
REPLACE INTO T_TALNOVEL_POSSalesBill (FID, FBILLNO) VALUES (100001, 'POS0001'), (100002, 'POS0002');
DELETE FROM t_bas_Voucher WHERE FSourceBillKey = 'DE_POSSalesBill' AND FSourceBillID IN (100001, 100002);
INSERT INTO t_bas_Voucher (FVOUCHERID, FBILLNO, FSourceBillKey, FSourceBillID, FSOURCEBILLNO, FGlVoucherID)
  VALUES (200001, 'BV0001', 'DE_POSSalesBill', 100001, 'POS0001', 0), (200002, 'BV0002', 'DE_POSSalesBill', 100002, 'POS0002', 300002);
