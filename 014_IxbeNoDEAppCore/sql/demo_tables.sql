-- The group meal plans (feature CY_TCDHTX) whose records the trial limit counts.
CREATE TABLE IF NOT EXISTS T_GM_CateringMealPlan (FID BIGINT NOT NULL PRIMARY KEY, FBILLNO VARCHAR(30),
  FORGID BIGINT, FDOCUMENTSTATUS VARCHAR(1));
