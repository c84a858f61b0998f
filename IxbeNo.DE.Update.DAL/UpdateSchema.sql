-- Tables of the update server manager (IxbeNo.DE.Update.DAL), MariaDB/MySQL.
-- Run in the database named by the "constr" setting.

CREATE TABLE IF NOT EXISTS sys_shop (
  shopId INT NOT NULL PRIMARY KEY,
  shopNumber VARCHAR(50) NOT NULL DEFAULT '',
  shopName VARCHAR(100) NOT NULL,
  enableStatus CHAR(1) NOT NULL DEFAULT '0'
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sys_patchgrouporg (
  orgId VARCHAR(50) NOT NULL PRIMARY KEY,
  orgName VARCHAR(100) NOT NULL,
  reg_time DATETIME NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sys_currentpatch (
  patch_no VARCHAR(50) NOT NULL,
  patch_name VARCHAR(200) NOT NULL,
  implement_time DATETIME NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sys_patchstatus (
  ps_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  patch_no VARCHAR(50) NOT NULL,
  shopID INT NOT NULL,
  shopName VARCHAR(100) NOT NULL,
  implement_time DATETIME NOT NULL,
  curstatus_time DATETIME NOT NULL,
  curstatus TINYINT UNSIGNED NOT NULL DEFAULT 0,
  curstatuInfo VARCHAR(500) NOT NULL DEFAULT '',
  executestatus INT NOT NULL DEFAULT 0
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sys_patchlog (
  log_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  shopId INT NOT NULL,
  shopName VARCHAR(100) NOT NULL,
  patch_no VARCHAR(50) NOT NULL,
  log_status TINYINT UNSIGNED NOT NULL,
  log_text VARCHAR(500) NOT NULL,
  log_time DATETIME NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sys_shoppatchver (
  shopId INT NOT NULL PRIMARY KEY,
  shopName VARCHAR(100) NOT NULL,
  patch_no VARCHAR(50) NOT NULL,
  implement_time DATETIME NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sys_patchprogramversion (
  p_id BIGINT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  shopId INT NOT NULL,
  hostIP VARCHAR(50),
  hostMAC VARCHAR(50),
  hostName VARCHAR(100),
  patch_appid TINYINT UNSIGNED NOT NULL,
  patchVersion VARCHAR(50),
  fileVersion VARCHAR(100),
  upgrade_time DATETIME NOT NULL
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS sys_foldmap (
  fm_id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  relativefile_Url VARCHAR(300) NOT NULL,
  patch_Appid INT NOT NULL,
  patch_Appname VARCHAR(100) NOT NULL
) DEFAULT CHARSET=utf8mb4;
