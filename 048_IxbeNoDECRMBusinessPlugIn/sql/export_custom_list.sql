-- The forms 048's ExportCustomList collects the user experience items of (the platform's form table:
-- form id and subsystem), and the items it saves (model "FORM.FUNCTION.DETAIL", action, form). The
-- damage out stock form and DE_CK_MachiningPlan (a form description of BosHost) are collected, SEC_User is of another subsystem.
CREATE TABLE IF NOT EXISTS T_META_OBJECTTYPE (FID varchar(100) NOT NULL PRIMARY KEY, FSUBSYSID varchar(36));
CREATE TABLE IF NOT EXISTS T_DE_USEREXPERIENCEITEM (FID bigint NOT NULL AUTO_INCREMENT PRIMARY KEY,
  FMODEL varchar(255), FACTION varchar(255), FITEM varchar(100));
REPLACE INTO T_META_OBJECTTYPE (FID, FSUBSYSID) VALUES ('DE_SCMH_DamageOutStock', 'CYJGGL'),
  ('DE_CK_MachiningPlan', ''), ('SEC_User', 'BOS');
DELETE FROM T_DE_USEREXPERIENCEITEM;
