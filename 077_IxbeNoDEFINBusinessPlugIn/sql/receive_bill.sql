-- The receive bill's header table as BosHost's form description AR_RECEIVEBILL names it (its save writes here).
CREATE TABLE IF NOT EXISTS T_AR_RECEIVEBILL (FID BIGINT NOT NULL PRIMARY KEY, FBILLNO VARCHAR(80),
  FDATE DATETIME);
