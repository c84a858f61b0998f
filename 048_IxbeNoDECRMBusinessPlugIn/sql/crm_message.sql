-- The users a CRM message's default sender is chosen from (the administrator, id 1, and the host's user).
CREATE TABLE IF NOT EXISTS T_SEC_USER (FUSERID BIGINT PRIMARY KEY, FNAME VARCHAR(80));
REPLACE INTO T_SEC_USER (FUSERID, FNAME) VALUES (1, 'administrator'), (100001, 'Cashier');
