-- The CRM open API's tables in a data centre's database: the applications allowed to call it
-- (appid and the secret its signature is made with) and the log of their sign-ins; and the
-- platform's user table the sign-in reads (password hash as the platform keeps it).
CREATE TABLE IF NOT EXISTS openapiauthinfo (
  fappid VARCHAR(100) NOT NULL PRIMARY KEY,
  fappsecret VARCHAR(200) NOT NULL
);
CREATE TABLE IF NOT EXISTS openapiauthlog (
  fid BIGINT AUTO_INCREMENT PRIMARY KEY,
  fappid VARCHAR(100),
  faddress VARCHAR(100),
  fcontact TEXT,
  fdate DATETIME,
  fusertoken VARCHAR(100),
  fsuccess CHAR(1)
);
CREATE TABLE IF NOT EXISTS T_SEC_USER (FUSERID BIGINT NOT NULL PRIMARY KEY, FNAME VARCHAR(80),
  FPASSWORD VARCHAR(200), FMEMO VARCHAR(200), FNUMBER VARCHAR(30), FPOSPASSWORD VARCHAR(100),
  FISSYSTEMGEN CHAR(1), FPHONE VARCHAR(30));
