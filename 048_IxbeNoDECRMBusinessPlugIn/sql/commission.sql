-- Agents' commission balances as 048's commission withdrawal audit (CRMCommissionAudit) moves them:
-- each agent (by member id) with the commission withdrawn and not yet withdrawn.
CREATE TABLE IF NOT EXISTS T_CRM_Agent (FGUESTID bigint NOT NULL PRIMARY KEY,
  FCOMMISSIONGET decimal(23,10) DEFAULT 0, FCOMMISSIONNOTGET decimal(23,10) DEFAULT 0,
  FCOMMISIONTOTAL decimal(23,10) DEFAULT 0);

-- Agents 5001 and 5002 have each withdrawn 50 of 350 earned.
REPLACE INTO T_CRM_Agent (FGUESTID, FCOMMISSIONGET, FCOMMISSIONNOTGET, FCOMMISIONTOTAL)
  VALUES (5001, 50, 300, 350), (5002, 50, 300, 350);
