-- PostgreSQL schema of the trade system, with the seed rows the first log-in needs.

create table JC_Company (
  CompanyID serial primary key,
  CompanyName varchar(100),
  SimpleName varchar(50),
  Email varchar(100),
  Phone varchar(50),
  WeightRate numeric(18,4),
  State int default 1
);

create table JC_UserInfo (
  UserId serial primary key,
  CompanyId int,
  DeptId int,
  UserName varchar(50),
  Password varchar(50),
  Name varchar(50),
  UserType varchar(20),
  Email varchar(100),
  WorkDesc text,
  IsOnline int default 0,
  LoginIP varchar(50),
  LoginDate timestamp
);

create table JC_DepartMent (
  DeptId serial primary key,
  CompanyId int,
  DeptName varchar(50),
  DeptCode varchar(50)
);

-- 部门管理人员
create table JC_DeptUser (
  Id serial primary key,
  DeptId int,
  UserId int
);

-- 公共字典明细；CompanyId 0 是系统的，新公司从中复制
create table JC_BaseCodeDetail (
  Id serial primary key,
  CompanyId int,
  KeyName varchar(50),
  Name varchar(100),
  SortNo int,
  Remark varchar(200)
);

create table JC_MenuList (
  MenuId serial primary key,
  ParentId int default 0,
  MenuName varchar(50),
  MenuUrl varchar(200),
  SortNo int
);

create table JC_RoleInfo (
  RoleId serial primary key,
  CompanyId int,
  RoleName varchar(50)
);

create table JC_RoleUser (
  Id serial primary key,
  RoleId int,
  RoleType int,
  UserId int,
  UserName varchar(50)
);

create table JC_RoleMenu (
  Id serial primary key,
  RoleId int,
  MenuId int
);

create table JC_Log (
  LogId serial primary key,
  InDate timestamp,
  InUserId int,
  LogType varchar(50),
  LogContext text,
  InnerId int
);

create table JC_FriendCode (
  Id serial primary key,
  FriendCode varchar(50),
  UseState int default 0,
  CreatTime timestamp,
  UserId int,
  Remark varchar(200)
);

create table JC_Shop (
  ShopId serial primary key,
  CompanyId int,
  ShopName varchar(100),
  AccessToken varchar(200),
  RefreshToken varchar(200),
  AccessTokenUpdateTime timestamp,
  RefreshTokenSaveTime timestamp
);

-- 弹窗消息
create table JC_OpenMess (
  Id serial primary key,
  UserId int,
  UserType varchar(10),
  Content text,
  IsRead int default 0,
  OpenDate timestamp
);

-- 第一个公司和它的管理员 (README: admin / admin123)
insert into JC_Company (CompanyName, SimpleName, WeightRate, State) values ('示例公司', '示例', 20, 1);
insert into JC_UserInfo (CompanyId, UserName, Password, Name, UserType, Email) values (1, 'admin', 'admin123', '管理员', 'admin', 'admin@example.com');

-- 平台类型
insert into JC_BaseCodeDetail (CompanyId, KeyName, Name, SortNo) values
  (0, 'ptlx', '速卖通', 1), (0, 'ptlx', 'eBay', 2), (0, 'ptlx', 'Wish', 3), (0, 'ptlx', 'Amazon', 4),
  (1, 'ptlx', '速卖通', 1), (1, 'ptlx', 'eBay', 2), (1, 'ptlx', 'Wish', 3), (1, 'ptlx', 'Amazon', 4);

insert into JC_MenuList (MenuId, ParentId, MenuName, MenuUrl, SortNo) values
  (1, 0, '系统管理', '', 1),
  (2, 1, '修改密码', 'UserBook.aspx', 1),
  (3, 1, '工作内容', 'UserWork.aspx', 2),
  (4, 0, '首页', 'Index.aspx', 0);
select setval('jc_menulist_menuid_seq', 4);
