-- The shops' stock-up times (033's StockUpTimeEdit on the form TALNOVEL_StockUpTime): shop S001 twice,
-- shop S002 with no time of its own (0 hours).
DROP TABLE IF EXISTS T_ORG_Organizations;
CREATE TABLE T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80),
  FFORBIDSTATUS CHAR(1), FDOCUMENTSTATUS CHAR(1));
INSERT INTO T_ORG_Organizations VALUES (1, 'S001', 'Demo shop', 'A', 'C'), (3, 'S002', 'Second shop', 'A', 'C');
DROP TABLE IF EXISTS T_TALNOVEL_StockUpTime;
CREATE TABLE T_TALNOVEL_StockUpTime (FORGID INT, FStockUpTime INT, FArrivalTime DATETIME);
INSERT INTO T_TALNOVEL_StockUpTime VALUES (1, 12, '2024-03-01 08:00:00'), (3, 0, '2024-03-01 09:30:00'),
  (1, 6, '2024-03-01 10:00:00');
