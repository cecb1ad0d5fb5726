-- PostgreSQL schema of the trade system, with the seed rows the first log-in needs.

create table JC_Company (
  CompanyID serial primary key,
  CompanyName varchar(100),
  SimpleName varchar(50),
  Email varchar(100),
  Phone varchar(50),
  CompanyCode varchar(50),
  Shen varchar(50),
  Shi varchar(50),
  Qu varchar(50),
  WeightRate numeric(18,4),
  PersonFee numeric(18,2),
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
  UserCode varchar(50),
  Email varchar(100),
  Phone varchar(50),
  State int default 1,
  IsRoom int,
  HuKou varchar(50),
  EmployeeType varchar(50),
  InDate timestamp,
  WorkDesc text,
  IsOnline int default 0,
  LoginIP varchar(50),
  LoginDate timestamp
);

create table JC_DepartMent (
  DeptId serial primary key,
  CompanyId int,
  DeptName varchar(50),
  DeptCode varchar(50),
  DeptType varchar(50)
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

-- 店铺；LevelGrade 是配货排序用的店铺等级
create table JC_Shop (
  ShopId serial primary key,
  CompanyId int,
  ShopName varchar(100),
  PlatType int,
  DeptId int,
  Appkey varchar(100),
  DeveKey varchar(100),
  Master varchar(200),
  Buyer varchar(200),
  ShopUser varchar(200),
  InDate timestamp,
  AccessToken varchar(200),
  RefreshToken varchar(200),
  AccessTokenUpdateTime timestamp,
  RefreshTokenSaveTime timestamp,
  LevelGrade int default 1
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
  MoneyCode varchar(10),
  BuyDate timestamp,
  InUserId int,
  InDate timestamp,
  PlatId int,
  OrderCode varchar(100),
  State int default 0,
  MateState int default 0,
  PrintState int default 0,
  PostState int default 0,
  MoneyState int default 0,
  PrintDate timestamp,
  PostDate timestamp,
  OrderOutDate timestamp,
  IsJoin int default 0,
  IsSDan int,
  SaleState int,
  IsSpare int default 0,
  IsFba int default 0,
  OrderLevel int default 0,
  RMBPrice numeric(18,2),
  MatePrice numeric(18,4),
  MatePostPrice numeric(18,4),
  JoinOrderId int,
  JoinOrderCode varchar(50),
  SubState int default 0,
  OrderState int,
  PayState int,
  PayDate timestamp,
  CustomID varchar(200),
  CancelUserId int,
  CancelDate timestamp
);
-- State：1 正常，2 发货完成(PostState 1)，3 已取消，-1 已删除；PostState：0 未发货，1 已称重装箱，2 已声明发货，3 待发货；
-- OrderState 是平台上的状态(1 已付款待发货，2 待收货，3 完成或退款)，CustomID 买家；CancelUserId、CancelDate 是取消、删除、恢复它的人和时间
-- 合并订单：合并出的订单 IsJoin=1，并进去的订单 State=0 且 JoinOrderId 是合并出的订单；
-- 另一种合并(ForTM)不生成新订单，几个订单同一个 JoinOrderCode、IsJoin=1，SubState=1 的是发货的主订单

-- 订单的收件人和物流(每单一行)；Post 是物流服务 JC_ExpressPost.ExpressPostID(0 未选)，PostInfo 是买家选的物流，
-- OnlinePostId 是速卖通线上物流服务，SendAddr>0 有返回地址，IsLeaveWord=1 有买家留言，ErrorInfo 地址问题，PostError 物流异常
create table DT_OrderXXInfo (
  OrderId int primary key,
  RevName varchar(100),
  RevPhone varchar(50),
  RevMoblie varchar(50),
  RevCountry varchar(100),
  CountryName varchar(100),
  CountryCode varchar(10),
  RevProvince varchar(100),
  RevCity varchar(100),
  RevArea varchar(100),
  RevAddr varchar(500),
  RevPostCode varchar(20),
  Post int default 0,
  PostInfo varchar(100),
  OnlinePostId varchar(100),
  LogisticsId int,
  TrackCode varchar(100),
  TrackState int default 0,
  TotalWeight numeric(18,2),
  PostFee numeric(18,2),
  SendAddr int default 0,
  IsLeaveWord int default 0,
  ErrorInfo varchar(500),
  PostError varchar(500),
  RevMail varchar(100),
  AddrId int,
  LeaveWord varchar(1000),
  PostOneCode varchar(100),
  InnerPostId int,
  InnerCode varchar(100),
  CustomID varchar(200)
);
-- AddrId：订单的寄件地址 JC_PostAddress.Id(空时用物流服务的)；LeaveWord：导入时的买家留言；
-- PostOneCode：OneWorld 的处理号(LogisticsId 是它的物流方式 JC_ShippingMethods.Id)；InnerPostId、InnerCode：线上发货时送到仓库的国内快递 JC_InnerExpress.Id 和它的单号；
-- CustomID：买家(回头客户统计按收件人邮箱、它和收件人分组)

-- 订单的货物；GoodsSKU、GoodsName 是平台上的，DetailId 是匹配到的规格(匹配前空)，LockNum 已锁定的库存数
create table DT_OrderGoods (
  Id serial primary key,
  OrderId int,
  DetailId int,
  GoodsNum int,
  GoodsSKU varchar(100),
  GoodsName varchar(300),
  LockNum int default 0,
  OutNum int default 0,
  GoodsPrice numeric(18,2)
);
-- OutNum：称重发货时出库的数(出库后锁定的批仍记在 DT_OrderGoodsOutList，退回未发货时放回)

-- 订单货物锁定的库存：取自哪一批(InId)多少件
create table DT_OrderGoodsOutList (
  Id serial primary key,
  OrderGoodsId int,
  OrderId int,
  InId int,
  LockNum int,
  OutNum int,
  Price numeric(18,2),
  PostPrice numeric(18,2)
);

-- 拆分发包的包裹
create table DT_OrderSpare (
  SpareId serial primary key,
  OrderId int,
  OrderCode varchar(100),
  TrackCode varchar(100),
  Weight numeric(18,2),
  PostFee numeric(18,2),
  PostState int default 0
);

-- 拆分的包裹里的订单货物和件数
create table DT_OrderSpareDetail (
  Id serial primary key,
  SpareId int,
  OrderGoodsId int,
  GoodsNum int
);

-- 订单申请到的跟踪号(重量克)；TrackCode2 第二个号(OneWorld 的处理号)，TrackType 1 向物流接口申请的
create table DT_TrackCodeApply (
  Id serial primary key,
  OrderId int,
  TrackCode varchar(100),
  Weight int,
  InDate timestamp,
  OrderCode varchar(100),
  PostId int,
  TrackCode2 varchar(100),
  TrackType int,
  State int,
  GetDate timestamp,
  UpdateTime timestamp,
  InName varchar(50)
);

-- 物流签收表上扫描签收了的包裹
create table DT_TrackCodeScan (
  Id serial primary key,
  OrderId int,
  TrackCode varchar(100),
  SureUserId int,
  SureDate timestamp
);

-- 店铺的货物活动
create table DT_ShopActive (
  Id serial primary key,
  ShopId int,
  GoodsId int,
  GoodsCode varchar(100),
  ActiveName varchar(200),
  StartDate timestamp,
  EndDate timestamp,
  InDate timestamp,
  InName varchar(50)
);

-- 订单的售后记录；SaleType 售后类型，BackType 退款方式，ImageIds 图片 JC_Resource.id 的逗号列表
create table DT_OrderSaleBack (
  Id serial primary key,
  OrderId int,
  SaleType int,
  BackType int,
  BackDate timestamp,
  BackMoney numeric(18,2),
  BackMoneyCode varchar(10),
  BackReason1 varchar(100),
  BackReason2 varchar(100),
  BackReason3 varchar(100),
  BackRemark varchar(1000),
  ImageIds varchar(500),
  InDate timestamp,
  InName varchar(50),
  InUserId int
);

-- 订单的缺货登记
create table DT_OrderBlank (
  Id serial primary key,
  OrderId int,
  GoodsCode varchar(100),
  GoodsNum int,
  Remark varchar(500),
  State int,
  InDate timestamp,
  InName varchar(50)
);

-- OneWorld 的物流方式
create table JC_ShippingMethods (
  Id serial primary key,
  Code varchar(50),
  Name varchar(100)
);

-- 订单配货的排序，按 SortNo：SortType 1 订单优先级，2 订单日期，3 店铺等级，4 金额
create table DT_LevelConfig (
  Id serial primary key,
  CompanyId int,
  SortType int,
  SortNo int
);

-- 速卖通的线上物流服务
create table JC_OnlineLogistics (
  logisticsServiceId varchar(100) primary key,
  logisticsServiceName varchar(200)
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
  BackState int default 0,
  typeId varchar(50)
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
  Name varchar(100),
  IsSys int default 0,
  IsUse boolean default true,
  AddrId int,
  UserCode varchar(100),
  CheckCode varchar(100),
  OffNum numeric(18,4),
  LimitWeight int,
  PostType int default 0,
  operationtype int,
  clcttype int,
  customercode varchar(100),
  vipcode varchar(100),
  transpotid varchar(50)
);
-- PostType：物流接口，1 E邮宝，2 比利时邮政，3 顺丰(有 CheckCode 时向它取跟踪号)，4 电子面单(不取)
-- LimitWeight：物流服务的重量限制(克)，称重超过 2000 克时用

-- 国家；CompanyId 0 是系统的
create table JC_Country (
  Id serial primary key,
  CompanyId int,
  Code varchar(10),
  Name varchar(100),
  EnglishName varchar(100),
  IsFba int default 0,
  IsFP int default 0
);
-- IsFP=1：发往这个国家要发票，扫描发货时提示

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

-- 公共字典；CompanyId 0 是系统的
create table JC_BaseCode (
  Id serial primary key,
  CompanyId int,
  ModuleName varchar(50),
  KeyName varchar(50),
  Name varchar(100)
);

-- 店铺人员：SType M 店长、B 采购、S 客服、A 授权人
create table JC_ShopUser (
  Id serial primary key,
  ShopId int,
  UserId int,
  SType varchar(5)
);

-- 平台的国家
create table API_Country (
  Id serial primary key,
  PlatType int,
  Code varchar(10),
  Name varchar(100)
);

-- 物流商和它的打印模板(系统的)
create table JC_Express (
  ExpressID serial primary key,
  LogisticsId int,
  Name varchar(100),
  PrintTemplateName varchar(100),
  PrintTemplateName2 varchar(100),
  EName varchar(100),
  Remark varchar(200),
  DefaultAddr int
);

-- 快递平台类型
create table JC_ExpressType (
  Id serial primary key,
  Name varchar(50)
);

-- 店铺可用的物流服务
create table JC_ShopExpress (
  Id serial primary key,
  CompanyId int,
  ShopId int,
  ExpressPostID int
);

-- 导入的快递单号
create table JC_ExpressCode (
  Id serial primary key,
  CompanyId int,
  ExpressID int,
  PostCode varchar(100),
  IsUse int default 0,
  InDate timestamp
);

-- 物流费用模板和它的重量区间
-- ExpressID 是物流服务的 ExpressPostID
create table JC_PostFee (
  Id serial primary key,
  ExpressID int,
  Name varchar(100)
);

create table JC_PostFeeDetail (
  Id serial primary key,
  PostFeeId int,
  SWeight numeric(18,3),
  EWeight int,
  Fee numeric(18,2),
  AddFee numeric(18,2),
  Country varchar(500),
  Groups varchar(50),
  Groups2 varchar(50),
  FeeType int default 0,
  WeightType int default 0,
  FeePrice numeric(18,4),
  FeeRate numeric(18,4),
  MoneyCode varchar(10)
);
-- 邮资(克)：Country 是适用国家代码的逗号列表(空为所有国家)，Groups/Groups2 是国家在这个物流的分区；
-- FeeType 1 按重量段：取 EWeight 不小于重量的第一段(没有时取 EWeight 为 0 的)，FeePrice 基础费 + 重量 * FeeRate，MoneyCode 的汇率换成人民币；
-- 否则逐段累加：WeightType 1 的段是首重 FeePrice，其余段按剩下的重量 * FeePrice

-- EUB、俄邮宝按收件邮编分区：邮编长度 PostCodeLen，取前 FirstLen 位(0 为整个)，等于 GDNum 或在 SNum 到 ENum 之间时分区是 DYNum
create table JC_PostCodeRule (
  Id serial primary key,
  CountryCode varchar(10),
  PostCodeLen int,
  FirstLen int,
  GDNum varchar(20),
  SNum int,
  ENum int,
  DYNum varchar(20)
);

-- 货币和汇率
create table JC_Money (
  Id serial primary key,
  CompanyId int,
  MoneyCode varchar(10),
  MoneyName varchar(50),
  MoneyRate numeric(18,6)
);

-- 寄件地址簿
create table JC_PostAddress (
  Id serial primary key,
  CompanyId int,
  SendName varchar(50),
  SendEnglishName varchar(100),
  CompanyName varchar(100),
  CompanyEnglishName varchar(200),
  Phone varchar(50),
  Email varchar(100),
  PostCode varchar(20),
  province varchar(50),
  city varchar(50),
  county varchar(50),
  street varchar(200),
  Address varchar(300),
  EnglishAddress varchar(300)
);

create table JC_Supplier (
  SupplierId serial primary key,
  CompanyId int,
  SupplierName varchar(100),
  Person varchar(50),
  Phone varchar(50),
  Mobile varchar(50),
  MoneyType varchar(20),
  BuyUserId int,
  BuyerName varchar(50),
  InUserId int,
  InDate timestamp
);

-- 供应商供应的货物
create table JC_SupplierGoods (
  Id serial primary key,
  SupplierId int,
  GoodsId int,
  GoodsPrice numeric(18,2)
);

-- 货物；GoodsNum 是各规格库存之和
create table HW_GoodsInfo (
  GoodsId serial primary key,
  CompanyId int,
  SortId int,
  SortName varchar(100),
  GoodsCode varchar(100),
  GoodsOldCode varchar(100),
  GoodsName varchar(200),
  Supplier int,
  IsGYS int,
  GoodsPrice numeric(18,2),
  InPrice numeric(18,2),
  NowPrice numeric(18,2),
  PostPrice numeric(18,2),
  Weight numeric(18,2),
  Solid int,
  GoodsNum int default 0,
  NoGoods int default 0,
  State int default 1,
  GoodsImageIds varchar(500),
  FirstImgUrl varchar(300),
  Remark varchar(500),
  InDate timestamp,
  UpdateDate timestamp,
  UpdateName varchar(50),
  SupplierId varchar(500),
  GoodsSupplyCode varchar(100)
);
-- SupplierId：供应商名称(逗号分开，统计按它查)；GoodsSupplyCode：货物在供应商那里的编号

-- 货物的规格；GoodsNum 库存，GoodsInNum 采购在途，GoodsPlanNum 订单需求，GoodsLockNum 订单锁定
create table HW_GoodsDetail (
  DetailId serial primary key,
  GoodsId int,
  TypeCode varchar(20),
  TypeDesc varchar(200),
  SKU1 varchar(100),
  SKU2 varchar(100),
  SKU3 varchar(100),
  SKU4 varchar(100),
  SKU5 varchar(100),
  SKU6 varchar(100),
  SKU7 varchar(100),
  SKU8 varchar(100),
  Price numeric(18,2),
  PostPrice numeric(18,2),
  Weight numeric(18,2),
  Solid int,
  GoodsNum int default 0,
  GoodsInNum int default 0,
  GoodsLockNum int default 0,
  GoodsOutNum int default 0,
  GoodsPlanNum int default 0,
  NoGoods int default 0,
  GoodsImageIds varchar(500),
  FirstImgUrl varchar(300)
);

create table HW_GoodsSort (
  SortId serial primary key,
  CompanyId int,
  SortName varchar(100),
  SortCode varchar(20),
  EnglishCode varchar(20),
  ParentId int default 0,
  ParentCode varchar(50),
  ParentSort varchar(20),
  Layer int,
  SortNo varchar(20)
);

-- 库位上的一批库存：入库时生成，出库时减少
create table HW_GoodsInList (
  InId serial primary key,
  DetailId int,
  StoreId int default 0,
  PostionId int default 0,
  ChaseId int,
  GoodsNum int default 0,
  GoodsLockNum int default 0,
  Price numeric(18,2),
  PostPrice numeric(18,2),
  InDate timestamp,
  InUserId int
);

create table HW_BuyLink (
  LinkId serial primary key,
  GoodsId int,
  LinkUrl varchar(500),
  LinkName varchar(100)
);

-- 货物在哪些店铺上架
create table HW_Shop (
  Id serial primary key,
  GoodsId int,
  ShopId int
);

create table HW_GoodsOutRecord (
  OutId serial primary key,
  CompanyId int,
  OutCode varchar(50),
  OutNum int,
  Remark varchar(200),
  InDate timestamp,
  InUserId int
);

create table HW_GoodsOutDetail (
  Id serial primary key,
  OutId int,
  DetailId int,
  StoreId int,
  PostionId int,
  OutNum int
);

-- 出库取自哪批库存
create table HW_GoodsOutInnerIn (
  Id serial primary key,
  OutDetailId int,
  InId int,
  Num int
);

create table HW_GoodsInRecord (
  Id serial primary key,
  CompanyId int,
  InCode varchar(50),
  InNum int,
  Remark varchar(200),
  InDate timestamp,
  InUserId int
);

create table HW_GoodsInRecordDetail (
  Id serial primary key,
  InId int,
  DetailId int,
  StoreId int,
  PostionId int,
  InNum int,
  Price numeric(18,2)
);

-- 仓库和库位；StoreType 2 是 FBA 仓，只给 UseShop 的店铺、UseCountry 的国家用(逗号列表)
create table CK_StoreHouse (
  StoreId serial primary key,
  CompanyId int,
  StoreName varchar(100),
  StoreCode varchar(50),
  UseShop varchar(500),
  UseCountry varchar(500),
  IsUse int default 1,
  StoreType int default 0
);

create table CK_StorePostion (
  PostionId serial primary key,
  CompanyId int,
  StoreId int,
  PostionCode varchar(50),
  PostionDesc varchar(200),
  IsLS int default 0
);

-- 扫描记录
create table HW_ScanImportRecord (
  Id serial primary key,
  CompanyId int,
  Title varchar(100),
  ScanType int,
  ScanContent text,
  InDate timestamp,
  InUserId int
);

-- 物流商的运单账单和它的明细
create table WL_TrackCompare (
  Id serial primary key,
  Year int,
  Month int,
  Name varchar(100),
  PostId int,
  InDate timestamp,
  InUserId int
);

create table WL_TrackCompareDetail (
  Id serial primary key,
  MasterId int,
  TrackCode varchar(100),
  OrderCode varchar(100),
  Weight numeric(18,3),
  Fee numeric(18,2),
  State int default 0,
  InDate timestamp
);

-- 货物属性和它的值
create table JC_Property (
  Id serial primary key,
  CompanyId int,
  PropertyName varchar(100)
);

create table JC_PropertyDetail (
  Id serial primary key,
  CompanyId int,
  PropertyId int,
  DetailName varchar(100)
);

-- 商品对比：一组对手产品和它们的成交记录
create table CP_ProductCompare (
  Id serial primary key,
  CompanyId int,
  CompareName varchar(100),
  PlatId int,
  IsUse int default 1,
  InDate timestamp,
  InUserId int
);

create table CP_ProductCompareDetail (
  Id serial primary key,
  CompareId int,
  ProductId varchar(100),
  ProductDesc varchar(200)
);

create table CP_ProductCompareRecord (
  Id serial primary key,
  DetailId int,
  rid varchar(100),
  memberid varchar(100),
  name varchar(100),
  countryName varchar(100),
  price numeric(18,2),
  quantity int,
  date timestamp
);

-- 采购单：State 0 待审批，1 通过，2 未通过，3 差异入库；GoodsState 0 未到货，1 部分到货，2 已到货，3 异常
create table CG_Purchase (
  ChaseId serial primary key,
  CompanyId int,
  ChaseCode varchar(50),
  BuyCode varchar(100),
  Supplier varchar(100),
  SupplierName varchar(100),
  Account varchar(100),
  GoodsNum int,
  GoodsMoney numeric(18,2),
  State int default 0,
  GoodsState int default 0,
  PostState int default 0,
  CheckUid int,
  CheckContent varchar(500),
  IsCheck int default 0,
  IsFactory int default 0,
  IsBH int default 0,
  IsZJ int default 0,
  IsDelete int default 0,
  PostionId int,
  Remark varchar(500),
  ErrorInfo varchar(1000),
  BuyDate timestamp default now(),
  DoneDate timestamp,
  PostDate timestamp,
  InDate timestamp,
  InUserId int,
  InName varchar(50)
);

create table CG_PurchaseGoods (
  Id serial primary key,
  ChaseId int,
  GoodsCode varchar(100),
  GoodsDetailId int,
  GoodsNum int,
  GoodsPrice numeric(18,2),
  InGoodsNum int default 0
);

create table CG_PurchasePost (
  Id serial primary key,
  ChaseId int,
  PostName varchar(100),
  PostCode varchar(100),
  PostInfo text
);

-- 采购入库记录：State 1 入库，2 异常，3 差异入库
create table CG_ChaseInStore (
  Id serial primary key,
  ChaseId int,
  GoodsDetailId int,
  StoreId int,
  GoodsNum int,
  AddNum int,
  Price numeric(18,2),
  State int,
  ErrorDesc varchar(200),
  IsCG int,
  DoResult varchar(200),
  InDate timestamp,
  InUserId int
);

-- 货物库存变动：ChageType 1 入库，2 出库，3 采购在途
create table HW_Log (
  Id serial primary key,
  DetailId int,
  ChageType int,
  ChangeNum int,
  InName varchar(50),
  InDate timestamp
);

-- 货物分给哪个采购员
create table CG_GoodsMate (
  Id serial primary key,
  CompanyId int,
  GoodsId int,
  Supplier int,
  BuyUserId int,
  BuyerName varchar(50)
);

-- SQL Server 的 isnull，和货物的可用库存(库存 + 在途 - 需求)
create function isnull(anycompatible, anycompatible) returns anycompatible as 'select coalesce($1, $2)' language sql immutable;

create schema dbo;

create function dbo.GetGoodsNum(int) returns int as
  'select coalesce(sum(coalesce(GoodsNum,0) + coalesce(GoodsInNum,0) - coalesce(GoodsPlanNum,0)), 0)::int from HW_GoodsDetail where GoodsId = $1'
  language sql stable;

-- SQL Server 把日期和数字比较时，数字是 1900-01-01 起的天数(订单匹配的 a.OrderDate >= 0)
create function datetime_ge_days(timestamp, int) returns boolean as 'select $1 >= timestamp ''1900-01-01'' + $2 * interval ''1 day''' language sql immutable;
create operator >= (leftarg = timestamp, rightarg = int, function = datetime_ge_days);

-- 金额按公司的汇率(JC_Money.MoneyRate：一个货币单位合多少人民币，没设的货币按 1)换成人民币、美元
create function dbo.MoneyRate(text, int) returns numeric as
  'select coalesce((select MoneyRate from JC_Money where CompanyId = $2 and MoneyCode = $1 order by Id limit 1), 1)' language sql stable;
create function dbo.MoneyChange(numeric, text, int) returns numeric as 'select round($1 * dbo.MoneyRate($2, $3), 2)' language sql stable;
create function dbo.MoneyUSDChange(numeric, text, int) returns numeric as 'select round($1 * dbo.MoneyRate($2, $3) / dbo.MoneyRate(''USD'', $3), 2)' language sql stable;

-- 物流服务的 Excel 导出模板和它的列；DT_PostExcelRow 是可选的订单列
create table DT_PostExcelTemp (
  ExcelId serial primary key,
  CompanyId int,
  ExpressId int,
  TempName varchar(100)
);

create table DT_PostExcelTempDetail (
  Id serial primary key,
  ExcelId int,
  SortNo int,
  PageNo int,
  ColName varchar(100),
  ColValue varchar(100),
  ColData varchar(200)
);

create table DT_PostExcelRow (
  Id serial primary key,
  ColName varchar(100),
  ColValue varchar(100)
);

-- 店铺营销数据
create table JC_ShopData (
  Id serial primary key,
  ShopId int,
  ODR numeric(18,4),
  DSRGoods numeric(18,4),
  DSRPost numeric(18,4),
  DSRService numeric(18,4),
  GoodRate numeric(18,4),
  InDate timestamp,
  InName varchar(50),
  InUserId int
);

-- 统计报表和它的列：ColValue 是报表查询的列，ColType str、int、dec(int、dec 的 IsSum 为 1 时合计)、date1 日期、date2 日期时间；
-- 值符合 ContionType("=" 等于 SValue，">" 在 SValue、EValue 之间，">=" 含两端)时显示为 ColColor；IsExcel 为 1 的列导出到 Excel
create table JC_Report (
  ReportId int primary key,
  ReportName varchar(100)
);

create table JC_RepoartCols (
  Id serial primary key,
  ReportId int,
  SortNo int,
  ColName varchar(50),
  ColValue varchar(50),
  ColType varchar(10) default 'str',
  IsSum int default 0,
  IsExcel int default 1,
  ContionType varchar(10),
  SValue varchar(50),
  EValue varchar(50),
  ColColor varchar(20)
);

-- 从平台接口取来的订单
create table API_OrderInfo (
  Id serial primary key,
  CompanyId int,
  ShopId int,
  PlatType int,
  PlatOrderCode varchar(100),
  OrderDate timestamp,
  TotalPrice numeric(18,2),
  MoneyCode varchar(10),
  BuyerName varchar(100),
  RevName varchar(100),
  RevCountry varchar(100),
  RevAddr varchar(300),
  IsAdd int default 0
);

-- 公司某类操作(导入订单 1、订单处理 2)的锁
create table JC_SyncLock (
  CompanyId int,
  LockType int,
  UserId int,
  LockDate timestamp,
  UnLockDate timestamp,
  IsLock int,
  primary key (CompanyId, LockType)
);

-- 请假：State 0 待部门审批，1 待公司审批，2 已完成
create table OA_Leave (
  Id serial primary key,
  InUserId int,
  InName varchar(50),
  InDate timestamp,
  LeaveType varchar(50),
  SDate timestamp,
  EDate timestamp,
  Days numeric,
  Reason text,
  DeptUserId int,
  DeptAgree int,
  CompanyUserId int,
  CompanyAgree int,
  State int default 0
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

insert into JC_Country (CompanyId, Code, Name, EnglishName, IsFba) values
  (0, 'US', '美国', 'United States', 1), (0, 'GB', '英国', 'United Kingdom', 1), (0, 'DE', '德国', 'Germany', 1),
  (0, 'FR', '法国', 'France', 1), (0, 'RU', '俄罗斯', 'Russia', 0), (0, 'BR', '巴西', 'Brazil', 0);

insert into JC_BaseCode (CompanyId, ModuleName, KeyName, Name) values (0, 'SysManage', 'ptlx', '平台类型');

insert into JC_ExpressType (Name) values ('中国邮政'), ('国际快递'), ('专线物流'), ('国内快递');

insert into API_Country (PlatType, Code, Name) values (1, 'US', 'United States'), (1, 'RU', 'Russian Federation'), (3, 'US', 'United States'), (3, 'GB', 'United Kingdom');

insert into DT_PostExcelRow (ColName, ColValue) values
  ('序号', 'IndexNo'), ('订单号', 'PlatOrderCode'), ('跟踪码', 'TrackCode'), ('收件人', 'RevName'), ('收件人电话', 'RevPhone'),
  ('收件国家', 'CountryName'), ('收件州省', 'RevProvince'), ('收件城市', 'RevCity'), ('收件地址', 'RevAddr'), ('收件邮编', 'RevPostCode'),
  ('货物名称', 'GoodsName'), ('数量', 'GoodsNum'), ('重量', 'Weight'), ('申报金额', 'Price'), ('固定值', '0');

-- OneWorld 的物流方式(程序按国家选的几种)
insert into JC_ShippingMethods (Code, Name) values ('19EURDPDDE', '德国 DPD'), ('CORREOS', '西班牙 Correos'), ('3HPA', '英国 3HPA'),
  ('REGPOSTHUNINT', '东欧小包'), ('REGHUNUTRINT', '东欧平邮');

-- 统计报表和它们的列(报表查询的列)
insert into JC_Report (ReportId, ReportName) values (1, '店铺日销售统计'), (2, '销量统计'), (3, '回头客户统计'), (4, '热销统计'), (6, '回款统计'), (8, '缺货统计'), (10, 'SKU销量统计');
insert into JC_RepoartCols (ReportId, SortNo, ColName, ColValue, ColType, IsSum, IsExcel) values
  (1, 1, '店铺', 'ShopName', 'str', 0, 1), (1, 2, '订单数', 'OrderNum', 'int', 1, 1), (1, 3, '美元金额', 'USDMoney', 'dec', 1, 1), (1, 4, '人民币金额', 'RMBMoney', 'dec', 1, 1),
  (1, 5, '客单价(美元)', 'AvgPrice', 'dec', 0, 0), (1, 6, '好评率', 'GoodRate', 'dec', 0, 1), (1, 7, 'ODR', 'ODR', 'dec', 0, 1), (1, 8, '货物描述', 'DSRGoods', 'dec', 0, 1),
  (1, 9, '服务', 'DSRService', 'dec', 0, 1), (1, 10, '物流', 'DSRPost', 'dec', 0, 1),
  (2, 1, '货物名称', 'GoodsName', 'str', 0, 1), (2, 2, '货物编号', 'GoodsOldCode', 'str', 0, 1), (2, 3, '规格编号', 'TypeCode', 'str', 0, 1), (2, 4, '规格', 'TypeDesc', 'str', 0, 1),
  (2, 5, '销量', 'GoodsNum', 'int', 1, 1), (2, 6, '订单数', 'OrderNum', 'int', 1, 1), (2, 7, '订单金额', 'TotalPrice', 'dec', 1, 1),
  (3, 1, '邮箱', 'RevMail', 'str', 0, 1), (3, 2, '买家', 'CustomID', 'str', 0, 1), (3, 3, '收件人', 'RevName', 'str', 0, 1), (3, 4, '订单数', 'OrderNum', 'int', 1, 1),
  (3, 5, '订单金额', 'TotalPrice', 'dec', 1, 1),
  (4, 1, '货物编号', 'GoodsOldCode', 'str', 0, 1), (4, 2, '货物名称', 'GoodsName', 'str', 0, 1), (4, 3, '规格', 'TypeDesc', 'str', 0, 1), (4, 4, '销量', 'GoodsNum', 'int', 1, 1),
  (4, 5, '订单数', 'OrderNum', 'int', 1, 1), (4, 6, '可用库存', 'LeftNum', 'int', 0, 1), (4, 7, '供应商', 'Supplier', 'str', 0, 1), (4, 8, '供应商货号', 'GoodsSupplyCode', 'str', 0, 1),
  (4, 9, '进价', 'Price', 'dec', 0, 1),
  (6, 1, '部门', 'DeptName', 'str', 0, 1), (6, 2, '店铺', 'ShopName', 'str', 0, 1), (6, 3, '订单号', 'PlatOrderCode', 'str', 0, 1), (6, 4, '回款日期', 'BackDate', 'date1', 0, 1),
  (6, 5, '登记时间', 'InDate', 'date2', 0, 1), (6, 6, '金额', 'BackMoney', 'dec', 1, 1), (6, 7, '退款方式', 'BackType', 'str', 0, 1), (6, 8, '币种', 'BackMoneyCode', 'str', 0, 1),
  (6, 9, '原因一', 'BackReason1', 'str', 0, 1), (6, 10, '原因二', 'BackReason2', 'str', 0, 1), (6, 11, '原因三', 'BackReason3', 'str', 0, 1), (6, 12, '备注', 'BackRemark', 'str', 0, 1),
  (8, 1, '店铺', 'ShopName', 'str', 0, 1), (8, 2, '货物编号', 'GoodsOldCode', 'str', 0, 1), (8, 3, '货物名称', 'GoodsName', 'str', 0, 1), (8, 4, '规格', 'TypeDesc', 'str', 0, 1),
  (8, 5, '缺货数', 'GoodsNum', 'int', 1, 1), (8, 6, '供应商', 'Supplier', 'str', 0, 1),
  (10, 1, '货物编号', 'GoodsOldCode', 'str', 0, 1), (10, 2, '当天订单数', 'OrderNum', 'int', 1, 1), (10, 3, '当天金额', 'TotalPrice', 'dec', 1, 1),
  (10, 4, '期间订单数', 'OrderNum1', 'int', 1, 1), (10, 5, '期间金额', 'TotalPrice1', 'dec', 1, 1), (10, 6, '日均订单数', 'AvgOrderNum', 'int', 0, 1);
-- 颜色：订单多的店铺、回头多的客户、卖得多的货物绿色，可用库存不足、回款多的红色
update JC_RepoartCols set ContionType = '>=', SValue = '100', EValue = '99999999', ColColor = 'green' where ReportId in (1, 2) and ColValue in ('OrderNum', 'GoodsNum');
update JC_RepoartCols set ContionType = '>=', SValue = '3', EValue = '99999999', ColColor = 'green' where ReportId = 3 and ColValue = 'OrderNum';
update JC_RepoartCols set ContionType = '>', SValue = '-99999999', EValue = '0', ColColor = 'red' where ReportId = 4 and ColValue = 'LeftNum';
update JC_RepoartCols set ContionType = '>=', SValue = '100', EValue = '99999999', ColColor = 'red' where ReportId = 6 and ColValue = 'BackMoney';
update JC_RepoartCols set ContionType = '>=', SValue = '10', EValue = '99999999', ColColor = 'green' where ReportId = 10 and ColValue = 'AvgOrderNum';
