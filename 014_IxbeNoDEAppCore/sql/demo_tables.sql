-- The group meal plans (feature CY_TCDHTX) whose records the trial limit counts.
CREATE TABLE IF NOT EXISTS T_GM_CateringMealPlan (
  FID int NOT NULL PRIMARY KEY,
  FBILLNO varchar(80) NOT NULL,
  FORGID int NOT NULL DEFAULT 0
);
