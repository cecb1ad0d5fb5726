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
  PlatType int,
  DeptId int,
  Appkey varchar(100),
  DeveKey varchar(100),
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

-- 上传的文件
create table JC_Resource (
  id serial primary key,
  CompanyId int,
  FileName varchar(200),
  FileUrl varchar(300),
  FileKeyWord varchar(200),
  ExtType varchar(20),
  FileSize varchar(20),
  CreateTime timestamp,
  InUserId int
);

-- 审核步骤；CheckUserId 是审核人 id 的逗号列表
create table SP_CheckConfig (
  Id serial primary key,
  CompanyId int,
  CheckType varchar(20),
  StepNo int,
  StepName varchar(50),
  CheckUserId varchar(500),
  CheckUserName varchar(500)
);

create table DT_OrderInfo (
  OrderId serial primary key,
  CompanyId int,
  ShopId int,
  PlatOrderCode varchar(100),
  OrderDate timestamp,
  TotalPrice numeric(18,2),
  MoneyCode varchar(10)
);

-- 买家留言
create table DT_Leaveword (
  Id serial primary key,
  ShopId int,
  orderId varchar(100),
  senderName varchar(100),
  wordContent text,
  wordCreateCN timestamp,
  isRead boolean default false,
  BackState int default 0
);

create table TZ_Notice (
  Id serial primary key,
  CompayId int,
  Title varchar(200),
  Content text,
  SendName varchar(50),
  InUserId int,
  InDate timestamp
);

-- 通知的收件人
create table TZ_NoticeRece (
  Id serial primary key,
  NoticeId int,
  ReceType int,
  ReceId int,
  ReceName varchar(50),
  IsRead int default 0
);

-- 物流方式；ExpressID 是所属物流商
create table JC_ExpressPost (
  ExpressPostID serial primary key,
  CompanyId int,
  ExpressID int,
  Name varchar(100)
);

-- 国家；CompanyId 0 是系统的
create table JC_Country (
  Id serial primary key,
  CompanyId int,
  Code varchar(10),
  Name varchar(100),
  EnName varchar(100)
);

create table LY_Templete (
  Id serial primary key,
  CompanyId int,
  Title varchar(200),
  Content text
);

create table LY_Content (
  Id serial primary key,
  ShopId int,
  OrderCode varchar(100),
  CustomId varchar(100),
  BackContent text,
  InUserId int,
  InDate timestamp
);

create table JC_AliFaceImg (
  Id serial primary key,
  Code varchar(20),
  ImgUrl varchar(200)
);

create table JC_OnlineTemp (
  Id serial primary key,
  CompanyId int,
  TempName varchar(50),
  name varchar(50),
  mobile varchar(50),
  province varchar(50),
  city varchar(50),
  postcode varchar(20),
  streetAddress varchar(300),
  hsCode varchar(50),
  DeclareAmount numeric(18,2)
);

create table JC_InnerExpress (
  Id serial primary key,
  Name varchar(50),
  Code varchar(20)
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

insert into JC_InnerExpress (Name, Code) values ('顺丰速运', 'SF'), ('中通快递', 'ZTO'), ('圆通速递', 'YTO'), ('申通快递', 'STO'), ('韵达快递', 'YUNDA'), ('EMS', 'EMS');

insert into JC_Country (CompanyId, Code, Name, EnName) values
  (0, 'US', '美国', 'United States'), (0, 'GB', '英国', 'United Kingdom'), (0, 'DE', '德国', 'Germany'),
  (0, 'FR', '法国', 'France'), (0, 'RU', '俄罗斯', 'Russia'), (0, 'BR', '巴西', 'Brazil');
