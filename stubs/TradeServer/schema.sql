-- Stand-in for the trading platform's database: tables, the two views the user-center pages
-- query, and seed rows (password of every account: 123456). Loaded by the stand-in server.
DROP VIEW IF EXISTS view_orderlist;
DROP VIEW IF EXISTS view_capitalflow;
DROP TABLE IF EXISTS users, account, symbols, risk_group_inc, orders, capitalflow, deposits, withdraws;

CREATE TABLE users (
  userID INT AUTO_INCREMENT PRIMARY KEY,
  loginName VARCHAR(32) NOT NULL UNIQUE,
  password CHAR(64) NOT NULL,
  mobile VARCHAR(20) NOT NULL,
  usertype INT NOT NULL,
  directAgentID INT NULL,
  regtime DATETIME NOT NULL,
  token VARCHAR(64) NULL
);
CREATE TABLE account (userID INT PRIMARY KEY, balance DECIMAL(18,2) NOT NULL);
CREATE TABLE symbols (
  symbolID INT PRIMARY KEY,
  symbolName VARCHAR(16) NOT NULL,
  cnName VARCHAR(32) NOT NULL,
  investBase INT NOT NULL,
  price DECIMAL(18,4) NOT NULL
);
CREATE TABLE risk_group_inc (
  riskGroupIncID INT AUTO_INCREMENT PRIMARY KEY,
  symbolID INT NOT NULL,
  userType INT NOT NULL,
  optionType VARCHAR(8) NOT NULL,
  minPos DECIMAL(18,2) NOT NULL,
  maxPos DECIMAL(18,2) NOT NULL
);
CREATE TABLE orders (
  orderID INT AUTO_INCREMENT PRIMARY KEY,
  userID INT NOT NULL,
  symbolID INT NOT NULL,
  type VARCHAR(8) NOT NULL,
  position VARCHAR(8) NOT NULL,
  money DECIMAL(18,2) NOT NULL,
  openPrice DECIMAL(18,4) NOT NULL,
  openTime DATETIME NOT NULL,
  status VARCHAR(8) NOT NULL
);
CREATE TABLE capitalflow (
  flowID INT AUTO_INCREMENT PRIMARY KEY,
  userID INT NOT NULL,
  type INT NOT NULL,
  money DECIMAL(18,2) NOT NULL,
  balance DECIMAL(18,2) NOT NULL,
  changeTime INT NOT NULL
);
CREATE TABLE deposits (
  depositID INT AUTO_INCREMENT PRIMARY KEY,
  userID INT NOT NULL,
  money DECIMAL(18,2) NOT NULL,
  paid INT NOT NULL DEFAULT 0
);
CREATE TABLE withdraws (
  withdrawID INT AUTO_INCREMENT PRIMARY KEY,
  userID INT NOT NULL,
  money DECIMAL(18,2) NOT NULL,
  createTime DATETIME NOT NULL
);

CREATE VIEW view_orderlist AS
  SELECT o.orderID, o.userID, u.loginName, u.directAgentID, o.symbolID, s.cnName, o.type, o.position,
         o.money, o.openPrice, o.openTime, o.status
  FROM orders o JOIN users u ON u.userID = o.userID JOIN symbols s ON s.symbolID = o.symbolID;
CREATE VIEW view_capitalflow AS
  SELECT f.flowID, f.userID, u.loginName, u.directAgentID, f.type, f.money, f.balance, f.changeTime
  FROM capitalflow f JOIN users u ON u.userID = f.userID;

-- 1: an agent (its own agent), 2 and 3: its customers, 4: a user of no agent
INSERT INTO users (userID, loginName, password, mobile, usertype, directAgentID, regtime) VALUES
  (1, '13800000001', SHA2('123456', 256), '13800000001', 1, 1, '2026-01-05 10:00:00'),
  (2, '13800000002', SHA2('123456', 256), '13800000002', 0, 1, '2026-03-10 10:00:00'),
  (3, '15800000003', SHA2('123456', 256), '15800000003', 1, 1, '2026-06-20 10:00:00'),
  (4, '13500000004', SHA2('123456', 256), '13500000004', 0, NULL, '2026-08-01 10:00:00');
INSERT INTO account VALUES (1, 10000), (2, 5000), (3, 3000), (4, 1000);

INSERT INTO symbols VALUES
  (1, 'GOLD', '黄金', 100, 1900.5000),
  (2, 'OIL', '原油', 50, 70.2500),
  (3, 'SILVER', '白银', 10, 24.1000);
INSERT INTO risk_group_inc (symbolID, userType, optionType, minPos, maxPos) VALUES
  (1, 0, '60', 100, 5000), (1, 0, '300', 200, 10000), (1, 1, '60', 50, 20000),
  (2, 0, '60', 50, 3000), (2, 1, '120', 50, 10000),
  (3, 0, '30', 10, 1000), (3, 1, '30', 10, 5000);

INSERT INTO orders (userID, symbolID, type, position, money, openPrice, openTime, status) VALUES
  (1, 1, '60', 'call', 100, 1890.0000, '2026-11-02 10:00:00', 'win'),
  (1, 2, '120', 'put', 200, 71.0000, '2026-11-15 11:00:00', 'loss'),
  (1, 1, '60', 'call', 300, 1895.0000, '2026-12-01 09:30:00', 'open'),
  (2, 1, '60', 'put', 100, 1880.0000, '2026-11-20 14:00:00', 'win'),
  (2, 3, '30', 'call', 50, 23.9000, '2026-12-02 15:00:00', 'open'),
  (3, 2, '120', 'call', 100, 69.5000, '2026-11-25 16:00:00', 'loss'),
  (4, 1, '60', 'call', 100, 1900.0000, '2026-12-03 10:00:00', 'open');

INSERT INTO capitalflow (userID, type, money, balance, changeTime) VALUES
  (1, 1, 11200, 11200, UNIX_TIMESTAMP('2026-11-01 09:00:00')),
  (1, 2, 600, 10600, UNIX_TIMESTAMP('2026-11-01 15:00:00')),
  (1, 3, 100, 10500, UNIX_TIMESTAMP('2026-11-02 10:00:00')),
  (1, 3, 200, 10300, UNIX_TIMESTAMP('2026-11-15 11:00:00')),
  (1, 3, 300, 10000, UNIX_TIMESTAMP('2026-12-01 09:30:00')),
  (2, 1, 5150, 5150, UNIX_TIMESTAMP('2026-11-10 09:00:00')),
  (2, 3, 100, 5050, UNIX_TIMESTAMP('2026-11-20 14:00:00')),
  (2, 3, 50, 5000, UNIX_TIMESTAMP('2026-12-02 15:00:00')),
  (3, 1, 3100, 3100, UNIX_TIMESTAMP('2026-11-12 09:00:00')),
  (3, 3, 100, 3000, UNIX_TIMESTAMP('2026-11-25 16:00:00')),
  (4, 1, 1100, 1100, UNIX_TIMESTAMP('2026-11-30 09:00:00')),
  (4, 3, 100, 1000, UNIX_TIMESTAMP('2026-12-03 10:00:00'));
