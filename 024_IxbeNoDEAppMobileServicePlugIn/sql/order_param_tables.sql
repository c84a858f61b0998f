-- What the flow audit validators and flow records read: each store's mobile order parameters
-- (online payment on, and since when) and the organisations.
CREATE TABLE IF NOT EXISTS T_MOB_OrderParam (
  FORGID BIGINT NOT NULL PRIMARY KEY,
  FPAYONLINE CHAR(1) NOT NULL DEFAULT '0',
  FFIRSTENABLEPAYONLINEDATE DATETIME NULL
);
CREATE TABLE IF NOT EXISTS T_ORG_Organizations (FORGID BIGINT NOT NULL PRIMARY KEY, FNUMBER VARCHAR(30), FNAME VARCHAR(80));
