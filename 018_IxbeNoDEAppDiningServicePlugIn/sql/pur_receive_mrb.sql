-- Two purchase receive bills (PUR_ReceiveBill) to push into purchase return bills (PUR_MRB): CGSL001 has
-- 2 of its 10 still neither stocked in nor returned, CGSL002 none.
DROP TABLE IF EXISTS T_PUR_Receive;
CREATE TABLE T_PUR_Receive (FID BIGINT PRIMARY KEY, FBILLNO VARCHAR(80), FBASEUNITQTY DECIMAL(23,10),
  FINSTOCKJOINBASEQTY DECIMAL(23,10), FRETURNJOINBASEQTY DECIMAL(23,10));
INSERT INTO T_PUR_Receive VALUES (1, 'CGSL001', 10, 6, 2), (2, 'CGSL002', 10, 7, 3);
