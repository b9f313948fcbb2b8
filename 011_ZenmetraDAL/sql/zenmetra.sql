-- Schema of the `zenmetra` database as the DAL (011), the BLL (009) and the upgrade tool (014) use it.
-- The shipped product came with a full database; this file stands for it. Columns come from the DAL's
-- SQL and parameter types; the tables that 014 DbUpdater creates or alters have the newest shape its
-- upgrade steps give them. Every statement can run again. The server needs lower_case_table_names=1.
-- Load: mariadb -uroot zenmetra < zenmetra.sql

SET NAMES utf8;

CREATE TABLE IF NOT EXISTS `shop` (
  `ShopId` int NOT NULL AUTO_INCREMENT,
  `ShopType` varchar(30) DEFAULT NULL,
  `ShopIdent` varchar(50) DEFAULT NULL,
  `ShopName` varchar(255) DEFAULT NULL,
  `ShopUrl` varchar(255) DEFAULT NULL,
  `ShopState` varchar(50) DEFAULT NULL,
  `ShopCity` varchar(50) DEFAULT NULL,
  `ShopDistrict` varchar(50) DEFAULT NULL,
  `ShopAddress` varchar(255) DEFAULT NULL,
  `SenderName` varchar(100) DEFAULT NULL,
  `SenderMobile` varchar(100) DEFAULT NULL,
  `SenderPhone` varchar(100) DEFAULT NULL,
  `SenderZip` varchar(20) DEFAULT NULL,
  `ApiLicence` varchar(1000) DEFAULT NULL,
  `FilterWords` text,
  `FilterOrderTaker` bit(1) NOT NULL DEFAULT b'0',
  `OrderTakerPrefix` varchar(50) DEFAULT NULL,
  `OrderTakerSuffix` varchar(50) DEFAULT NULL,
  `LastDownloadTrade` datetime DEFAULT NULL,
  `LastDownloadGoods` datetime DEFAULT NULL,
  `RefreshTime` datetime DEFAULT NULL,
  `ShopCategory` varchar(100) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `SellerId` bigint NOT NULL DEFAULT 0,
  `QRCodeUrl` varchar(255) DEFAULT NULL,
  `IsDeleted` bit(1) NOT NULL DEFAULT b'0',
  `SessionId` bigint NOT NULL DEFAULT 0,
  `OrderByNo` smallint DEFAULT 0,
  `SellerIdV2` bigint NOT NULL DEFAULT 0,
  `CustomerCode` varchar(255) NOT NULL DEFAULT '',
  PRIMARY KEY (`ShopId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `trade` (
  `TradeId` bigint NOT NULL AUTO_INCREMENT,
  `TradeNo` varchar(100) NOT NULL DEFAULT '',
  `ShopId` int NOT NULL DEFAULT 0,
  `ShopType` varchar(30) DEFAULT NULL,
  `ShopIdent` varchar(255) DEFAULT NULL,
  `BuyerIdent` varchar(50) DEFAULT NULL,
  `BuyerName` varchar(50) DEFAULT NULL,
  `BuyerEmail` varchar(100) DEFAULT NULL,
  `BuyerRemark` varchar(1000) NOT NULL DEFAULT '',
  `ReceiverState` varchar(50) DEFAULT NULL,
  `ReceiverCity` varchar(50) DEFAULT NULL,
  `ReceiverDistrict` varchar(50) DEFAULT NULL,
  `ReceiverAddress` varchar(255) DEFAULT NULL,
  `ReceiverMobile` varchar(255) DEFAULT NULL,
  `ReceiverName` varchar(50) DEFAULT NULL,
  `ReceiverPhone` varchar(50) DEFAULT NULL,
  `ReceiverZip` varchar(50) DEFAULT NULL,
  `ComboInfo` varchar(255) DEFAULT NULL,
  `SellerFlag` int NOT NULL DEFAULT 0,
  `SellerRemark` varchar(1000) NOT NULL DEFAULT '',
  `TradeRemark` varchar(1000) NOT NULL DEFAULT '',
  `StateInt` int NOT NULL DEFAULT 0,
  `State` varchar(50) DEFAULT NULL,
  `StateDesc` varchar(255) DEFAULT NULL,
  `Type` varchar(50) DEFAULT NULL,
  `TypeDesc` varchar(100) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `LastUpdateTime` datetime DEFAULT NULL,
  `EndTime` datetime DEFAULT NULL,
  `PayTime` datetime DEFAULT NULL,
  `ConsignTime` datetime DEFAULT NULL,
  `InvoiceTitle` varchar(255) DEFAULT NULL,
  `InvoiceContent` varchar(300) NOT NULL DEFAULT '',
  `TransportType` varchar(50) DEFAULT NULL,
  `WuliuId` varchar(50) DEFAULT NULL,
  `DiscountFee` float NOT NULL DEFAULT 0,
  `PayFeePoint` float NOT NULL DEFAULT 0,
  `PayFeeTicket` float NOT NULL DEFAULT 0,
  `PayFeeTotal` float NOT NULL DEFAULT 0,
  `PostFee` float NOT NULL DEFAULT 0,
  `TotalCash` float NOT NULL DEFAULT 0,
  `SellerRecvRefund` float NOT NULL DEFAULT 0,
  `BuyerRecvRefund` float NOT NULL DEFAULT 0,
  `GoodsAmount` int NOT NULL DEFAULT 0,
  `GoodsMoney` float NOT NULL DEFAULT 0,
  `PrintNo` varchar(255) DEFAULT NULL,
  `DlyBillStatus` int NOT NULL DEFAULT 0,
  `ShipBillStatus` int NOT NULL DEFAULT 0,
  `ShipStatus` int NOT NULL DEFAULT 0,
  `DlyCorpCode` varchar(20) DEFAULT NULL,
  `DlyCorp` varchar(50) DEFAULT NULL,
  `DlyBillNo` varchar(50) DEFAULT NULL,
  `DlyForm` varchar(50) DEFAULT NULL,
  `ColorMark` int NOT NULL DEFAULT 0,
  `GoodsTitle` varchar(255) DEFAULT NULL,
  `OrderTaker` varchar(50) DEFAULT NULL,
  `Visible` bit(1) NOT NULL DEFAULT b'1',
  `RefundStatus` int NOT NULL DEFAULT 0,
  `CodFee` float NOT NULL DEFAULT 0,
  `CodStatus` varchar(50) DEFAULT NULL,
  `CodId` varchar(50) DEFAULT NULL,
  `Memo1` varchar(255) DEFAULT NULL,
  `Memo2` varchar(255) DEFAULT NULL,
  `Source` smallint NOT NULL DEFAULT 0,
  `RegionId` bigint NOT NULL DEFAULT 0,
  `StepStatus` tinyint unsigned NOT NULL DEFAULT 0,
  `AuditStatus` tinyint unsigned NOT NULL DEFAULT 0,
  `IsCarryOver` bit(1) NOT NULL DEFAULT b'0',
  `IsDelete` bit(1) NOT NULL DEFAULT b'0',
  `MergedId` bigint NOT NULL DEFAULT -1,
  `IssueStatus` tinyint NOT NULL DEFAULT 0,
  `IsNewAddr` bit(1) DEFAULT b'0',
  `MailnoPosition` varchar(50) DEFAULT NULL,
  `PackageCenterCode` varchar(50) DEFAULT NULL,
  `PackageCenterName` varchar(50) DEFAULT NULL,
  `RouteCode` varchar(50) DEFAULT '',
  `MGJType` varchar(100) NOT NULL DEFAULT '',
  `DataJson` varchar(500) NOT NULL DEFAULT '',
  `CodeValue` varchar(100) NOT NULL DEFAULT '',
  `CodeTitle` varchar(100) NOT NULL DEFAULT '',
  `IsSmart` bit(1) DEFAULT b'0',
  `BuyerTaxNo` varchar(64) NOT NULL DEFAULT '',
  `InputTime` datetime NOT NULL DEFAULT current_timestamp(),
  PRIMARY KEY (`TradeId`),
  KEY `Idx_Trade_TradeNo` (`TradeNo`),
  KEY `Idx_Trade_CreateTime` (`CreateTime`),
  KEY `Idx_Trade_PayTime` (`PayTime`),
  KEY `Idx_Trade_MergedId` (`MergedId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `order` (
  `OrderId` bigint NOT NULL AUTO_INCREMENT,
  `TradeId` bigint NOT NULL DEFAULT 0,
  `OrderNo` varchar(250) DEFAULT NULL,
  `ItemCode` varchar(50) DEFAULT NULL,
  `SellCode` varchar(100) DEFAULT NULL,
  `StockCode` varchar(100) DEFAULT NULL,
  `StockAttr` varchar(255) DEFAULT NULL,
  `ItemName` varchar(255) NOT NULL DEFAULT '',
  `GoodsPicUrl` varchar(255) DEFAULT NULL,
  `DealPrice` float NOT NULL DEFAULT 0,
  `AdjustPrice` float NOT NULL DEFAULT 0,
  `DiscountFee` float NOT NULL DEFAULT 0,
  `DealCount` int NOT NULL DEFAULT 0,
  `RefundState` varchar(50) DEFAULT NULL,
  `RefundStateDesc` varchar(100) DEFAULT NULL,
  `OriginalName` varchar(255) NOT NULL DEFAULT '',
  `ItemMeal` varchar(255) DEFAULT NULL,
  `Status` varchar(50) DEFAULT NULL,
  PRIMARY KEY (`OrderId`),
  KEY `Idx_Order_TradeId` (`TradeId`),
  KEY `Idx_Order_ItemCode` (`ItemCode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `tradehistory` (
  `HisTradeId` int NOT NULL AUTO_INCREMENT,
  `MemberID` int NOT NULL DEFAULT 0,
  `TradeNo` varchar(100) NOT NULL DEFAULT '',
  `ShopId` int NOT NULL DEFAULT 0,
  `ShopType` varchar(30) DEFAULT NULL,
  `ShopIdent` varchar(255) DEFAULT NULL,
  `BuyerIdent` varchar(50) DEFAULT NULL,
  `BuyerName` varchar(50) DEFAULT NULL,
  `BuyerRemark` varchar(1000) NOT NULL DEFAULT '',
  `BuyerEmail` varchar(100) DEFAULT NULL,
  `ReceiverState` varchar(50) DEFAULT NULL,
  `ReceiverCity` varchar(50) DEFAULT NULL,
  `ReceiverDistrict` varchar(50) DEFAULT NULL,
  `ReceiverAddress` varchar(255) DEFAULT NULL,
  `ReceiverMobile` varchar(255) DEFAULT NULL,
  `ReceiverName` varchar(50) DEFAULT NULL,
  `ReceiverPhone` varchar(50) DEFAULT NULL,
  `ReceiverZip` varchar(50) DEFAULT NULL,
  `ComboInfo` varchar(255) DEFAULT NULL,
  `SellerFlag` int NOT NULL DEFAULT 0,
  `SellerRemark` varchar(1000) NOT NULL DEFAULT '',
  `TradeRemark` varchar(1000) NOT NULL DEFAULT '',
  `StateInt` int NOT NULL DEFAULT 0,
  `State` varchar(50) DEFAULT NULL,
  `StateDesc` varchar(255) DEFAULT NULL,
  `Type` varchar(50) DEFAULT NULL,
  `TypeDesc` varchar(100) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `LastUpdateTime` datetime DEFAULT NULL,
  `EndTime` datetime DEFAULT NULL,
  `PayTime` datetime DEFAULT NULL,
  `ConsignTime` datetime DEFAULT NULL,
  `InvoiceTitle` varchar(255) DEFAULT NULL,
  `InvoiceContent` varchar(300) NOT NULL DEFAULT '',
  `TransportType` varchar(50) DEFAULT NULL,
  `WuliuId` varchar(50) DEFAULT NULL,
  `DiscountFee` float NOT NULL DEFAULT 0,
  `PayFeePoint` float NOT NULL DEFAULT 0,
  `PayFeeTicket` float NOT NULL DEFAULT 0,
  `PayFeeTotal` float NOT NULL DEFAULT 0,
  `PostFee` float NOT NULL DEFAULT 0,
  `TotalCash` float NOT NULL DEFAULT 0,
  `SellerRecvRefund` float NOT NULL DEFAULT 0,
  `BuyerRecvRefund` float NOT NULL DEFAULT 0,
  `GoodsAmount` int NOT NULL DEFAULT 0,
  `GoodsMoney` float NOT NULL DEFAULT 0,
  `PrintNo` varchar(255) DEFAULT NULL,
  `DlyBillStatus` int NOT NULL DEFAULT 0,
  `ShipBillStatus` int NOT NULL DEFAULT 0,
  `ShipStatus` int NOT NULL DEFAULT 0,
  `DlyCorpCode` varchar(20) DEFAULT NULL,
  `DlyCorp` varchar(50) DEFAULT NULL,
  `DlyBillNo` varchar(50) DEFAULT NULL,
  `DlyForm` varchar(50) DEFAULT NULL,
  `ColorMark` int NOT NULL DEFAULT 0,
  `GoodsTitle` varchar(255) DEFAULT NULL,
  `OrderTaker` varchar(50) DEFAULT NULL,
  `Visible` bit(1) NOT NULL DEFAULT b'1',
  `RefundStatus` int NOT NULL DEFAULT 0,
  `CodFee` float NOT NULL DEFAULT 0,
  `Memo1` varchar(255) DEFAULT NULL,
  `Memo2` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`HisTradeId`),
  KEY `Idx_TradeHistory_TradeNo` (`TradeNo`),
  KEY `Idx_TradeHistory_MemberID` (`MemberID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `orderhistory` (
  `OrderId` bigint NOT NULL AUTO_INCREMENT,
  `HisTradeId` bigint DEFAULT NULL,
  `OrderNo` varchar(100) DEFAULT NULL,
  `ItemCode` varchar(50) DEFAULT NULL,
  `SellCode` varchar(100) DEFAULT NULL,
  `StockCode` varchar(50) DEFAULT NULL,
  `StockAttr` varchar(255) DEFAULT NULL,
  `ItemName` varchar(255) NOT NULL DEFAULT '',
  `GoodsPicUrl` varchar(255) DEFAULT NULL,
  `DealPrice` float NOT NULL DEFAULT 0,
  `AdjustPrice` float NOT NULL DEFAULT 0,
  `DiscountFee` float NOT NULL DEFAULT 0,
  `DealCount` int NOT NULL DEFAULT 0,
  `RefundState` varchar(50) DEFAULT NULL,
  `RefundStateDesc` varchar(100) DEFAULT NULL,
  `OriginalName` varchar(255) NOT NULL DEFAULT '',
  `ItemMeal` varchar(255) DEFAULT NULL,
  `Status` varchar(50) DEFAULT NULL,
  PRIMARY KEY (`OrderId`),
  KEY `Idx_OrderHistory_HisTradeId` (`HisTradeId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

-- 3PL copy of a trade; its columns are the DAL's insert list (Trade plus the tradeattr fields).
CREATE TABLE IF NOT EXISTS `threepltrade` (
  `TradeNo` bigint NOT NULL,
  `ShopId` int NOT NULL DEFAULT 0,
  `ShopIdent` varchar(255) DEFAULT NULL,
  `BuyerIdent` varchar(50) DEFAULT NULL,
  `BuyerName` varchar(50) DEFAULT NULL,
  `BuyerEmail` varchar(100) DEFAULT NULL,
  `BuyerRemark` varchar(1000) NOT NULL DEFAULT '',
  `ReceiverState` varchar(50) DEFAULT NULL,
  `ReceiverCity` varchar(50) DEFAULT NULL,
  `ReceiverDistrict` varchar(50) DEFAULT NULL,
  `ReceiverAddress` varchar(255) DEFAULT NULL,
  `ReceiverMobile` varchar(255) DEFAULT NULL,
  `ReceiverName` varchar(50) DEFAULT NULL,
  `ReceiverPhone` varchar(50) DEFAULT NULL,
  `ReceiverZip` varchar(50) DEFAULT NULL,
  `ComboInfo` varchar(255) DEFAULT NULL,
  `SellerFlag` int NOT NULL DEFAULT 0,
  `SellerRemark` varchar(1000) NOT NULL DEFAULT '',
  `TradeRemark` varchar(1000) NOT NULL DEFAULT '',
  `StateInt` int NOT NULL DEFAULT 0,
  `State` varchar(50) DEFAULT NULL,
  `StateDesc` varchar(255) DEFAULT NULL,
  `Type` varchar(50) DEFAULT NULL,
  `TypeDesc` varchar(100) DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `LastUpdateTime` datetime DEFAULT NULL,
  `EndTime` datetime DEFAULT NULL,
  `PayTime` datetime DEFAULT NULL,
  `ConsignTime` datetime DEFAULT NULL,
  `InvoiceTitle` varchar(255) DEFAULT NULL,
  `InvoiceContent` varchar(300) NOT NULL DEFAULT '',
  `TransportType` varchar(50) DEFAULT NULL,
  `WuliuId` varchar(50) DEFAULT NULL,
  `DiscountFee` float NOT NULL DEFAULT 0,
  `PayFeePoint` float NOT NULL DEFAULT 0,
  `PayFeeTicket` float NOT NULL DEFAULT 0,
  `PayFeeTotal` float NOT NULL DEFAULT 0,
  `PostFee` float NOT NULL DEFAULT 0,
  `TotalCash` float NOT NULL DEFAULT 0,
  `SellerRecvRefund` float NOT NULL DEFAULT 0,
  `BuyerRecvRefund` float NOT NULL DEFAULT 0,
  `GoodsAmount` int NOT NULL DEFAULT 0,
  `GoodsMoney` float NOT NULL DEFAULT 0,
  `PrintNo` varchar(255) DEFAULT NULL,
  `DlyBillStatus` int NOT NULL DEFAULT 0,
  `ShipBillStatus` int NOT NULL DEFAULT 0,
  `ShipStatus` int NOT NULL DEFAULT 0,
  `DlyCorpCode` varchar(20) DEFAULT NULL,
  `DlyCorp` varchar(50) DEFAULT NULL,
  `DlyBillNo` varchar(50) DEFAULT NULL,
  `DlyForm` varchar(50) DEFAULT NULL,
  `ColorMark` int NOT NULL DEFAULT 0,
  `GoodsTitle` varchar(255) DEFAULT NULL,
  `OrderTaker` varchar(50) DEFAULT NULL,
  `Visible` bit(1) NOT NULL DEFAULT b'1',
  `RefundStatus` int NOT NULL DEFAULT 0,
  `CodFee` float NOT NULL DEFAULT 0,
  `CodStatus` varchar(50) DEFAULT NULL,
  `CodId` varchar(50) DEFAULT NULL,
  `Memo1` varchar(255) DEFAULT NULL,
  `Memo2` varchar(255) DEFAULT NULL,
  `Source` int NOT NULL DEFAULT 0,
  `RegionId` int NOT NULL DEFAULT 0,
  `IsDelete` bit(1) NOT NULL DEFAULT b'0',
  `StepStatus` tinyint unsigned NOT NULL DEFAULT 0,
  `AuditStatus` tinyint unsigned NOT NULL DEFAULT 0,
  `MergedId` bigint NOT NULL DEFAULT -1,
  `IssueStatus` tinyint NOT NULL DEFAULT 0,
  `IsNewAddr` bit(1) DEFAULT b'0',
  `MailnoPosition` varchar(50) DEFAULT NULL,
  `PackageCenterCode` varchar(50) DEFAULT NULL,
  `PackageCenterName` varchar(50) DEFAULT NULL,
  `RouteCode` varchar(50) DEFAULT '',
  `DataJson` varchar(500) NOT NULL DEFAULT '',
  `CodeValue` varchar(100) NOT NULL DEFAULT '',
  `CodeTitle` varchar(100) NOT NULL DEFAULT '',
  `IsSmart` bit(1) DEFAULT b'0',
  `BuyerTaxNo` varchar(64) NOT NULL DEFAULT '',
  `CutoffMinutes` bigint NOT NULL DEFAULT 0,
  `ThreePlTiming` bit(1) NOT NULL DEFAULT b'0',
  `CollectTime` datetime DEFAULT NULL,
  `EsDate` datetime DEFAULT NULL,
  `DeliveryCps` varchar(100) DEFAULT NULL,
  `DeliveryTime` datetime DEFAULT NULL,
  `SignTime` datetime DEFAULT NULL,
  `ErpHold` varchar(50) DEFAULT NULL,
  `TmallDelivery` bit(1) NOT NULL DEFAULT b'0',
  `EsTime` int NOT NULL DEFAULT 0,
  `CnService` varchar(100) DEFAULT NULL,
  `SendTime` datetime DEFAULT NULL,
  PRIMARY KEY (`TradeNo`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `dlycorp` (
  `CorpId` int NOT NULL AUTO_INCREMENT,
  `Name` varchar(100) DEFAULT NULL,
  `Website` varchar(255) DEFAULT NULL,
  `CheckUrl` varchar(255) DEFAULT NULL,
  `IsReadOnly` bit(1) NOT NULL DEFAULT b'0',
  `TBCode` varchar(100) DEFAULT NULL,
  `PPCode` varchar(100) DEFAULT NULL,
  `IsRecommendedTB` bit(1) NOT NULL DEFAULT b'0',
  `IsOnlineTB` bit(1) NOT NULL DEFAULT b'0',
  `IsOfflineTB` bit(1) NOT NULL DEFAULT b'0',
  `IsOnlineWork` bit(1) NOT NULL DEFAULT b'0',
  `IsOfflineWork` bit(1) NOT NULL DEFAULT b'0',
  `RegDlyNo` varchar(255) DEFAULT NULL,
  `TbId` bigint NOT NULL DEFAULT 0,
  PRIMARY KEY (`CorpId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `goods` (
  `GoodId` int NOT NULL AUTO_INCREMENT,
  `ShopId` int NOT NULL DEFAULT 0,
  `ItemCode` varchar(50) DEFAULT NULL,
  `SellCode` varchar(100) DEFAULT NULL,
  `StockCode` varchar(50) DEFAULT NULL,
  `OriginalName` varchar(255) DEFAULT NULL,
  `ShortName` varchar(255) DEFAULT NULL,
  `PicUrl` varchar(255) DEFAULT NULL,
  `State` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`GoodId`),
  KEY `Idx_Goods_ItemCode` (`ItemCode`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `region` (
  `RegionId` bigint NOT NULL,
  `Type` int NOT NULL DEFAULT 0,
  `Name` varchar(100) DEFAULT NULL,
  `ParentId` bigint NOT NULL DEFAULT 0,
  `ZipCode` varchar(20) DEFAULT NULL,
  `IsValid` int NOT NULL DEFAULT 1,
  PRIMARY KEY (`RegionId`),
  KEY `Idx_Region_ParentId` (`ParentId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `userdlyforms` (
  `UserFormId` int NOT NULL AUTO_INCREMENT,
  `FormName` varchar(100) DEFAULT NULL,
  `PrinterName` varchar(255) DEFAULT NULL,
  `DeleteStatus` smallint NOT NULL DEFAULT 0,
  `DlyCorpId` int NOT NULL DEFAULT 0,
  `MatchKeyword` varchar(255) DEFAULT NULL,
  `MdType` int NOT NULL DEFAULT 0,
  `IndexId` int DEFAULT 0,
  `IsShowTopLogo` bit(1) DEFAULT b'0',
  `IsShowBottomLogo` bit(1) DEFAULT b'0',
  `branchCode` varchar(100) NOT NULL DEFAULT '',
  PRIMARY KEY (`UserFormId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `rules` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `FormName` varchar(100) DEFAULT NULL,
  `ProvinceName` varchar(50) DEFAULT NULL,
  `CityName` varchar(50) DEFAULT NULL,
  `AreaName` varchar(50) DEFAULT NULL,
  `NoSendAdd` varchar(1000) DEFAULT NULL,
  `Priority` int NOT NULL DEFAULT 0,
  `DeleteStatus` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `smstemplate` (
  `SMSTemplateId` bigint NOT NULL AUTO_INCREMENT,
  `Content` varchar(500) DEFAULT NULL,
  PRIMARY KEY (`SMSTemplateId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `smsent` (
  `SendId` bigint NOT NULL AUTO_INCREMENT,
  `Type` int NOT NULL DEFAULT 0,
  `RecName` varchar(50) DEFAULT NULL,
  `RecMobile` varchar(50) DEFAULT NULL,
  `Content` varchar(255) DEFAULT NULL,
  `SMSTemplateId` bigint NOT NULL DEFAULT 0,
  `SendTime` datetime DEFAULT NULL,
  `GroupLogId` bigint NOT NULL DEFAULT -1,
  PRIMARY KEY (`SendId`),
  KEY `Idx_SMSent_SendTime` (`SendTime`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `smsenttrade` (
  `SendId` bigint DEFAULT NULL,
  `ShopID` int DEFAULT NULL,
  `TradeNo` varchar(100) DEFAULT NULL,
  KEY `Idx_SMSentTrade_SendId` (`SendId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `smsentpackage` (
  `SendId` bigint DEFAULT NULL,
  `ShopId` int DEFAULT NULL,
  `PackageId` bigint DEFAULT NULL
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `smssignature` (
  `SignatureId` int NOT NULL AUTO_INCREMENT,
  `Content` varchar(50) NOT NULL DEFAULT '',
  `Review` bit(1) NOT NULL DEFAULT b'1',
  `ExtendNo` varchar(30) NOT NULL DEFAULT '',
  PRIMARY KEY (`SignatureId`),
  UNIQUE KEY `Idx_SmsSignature_Content` (`Content`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

-- Member marketing (HisMember*, SMS, groupcondition)
CREATE TABLE IF NOT EXISTS `hismember` (
  `MemberId` bigint NOT NULL AUTO_INCREMENT,
  `ShopId` bigint NOT NULL DEFAULT 0,
  `MemberType` varchar(50) DEFAULT NULL,
  `MemberIdent` varchar(50) DEFAULT NULL,
  `MemberName` varchar(50) DEFAULT NULL,
  `MemberZip` varchar(10) DEFAULT NULL,
  `MemberAddr` varchar(255) DEFAULT NULL,
  `MemberCity` varchar(50) DEFAULT NULL,
  `MemberState` varchar(50) DEFAULT NULL,
  `MemberCountry` varchar(128) DEFAULT NULL,
  `MemberDistrict` varchar(50) DEFAULT NULL,
  `MemberLevel` bigint NOT NULL DEFAULT 0,
  `MemberScore` bigint NOT NULL DEFAULT 0,
  `MemberMobile` varchar(255) DEFAULT NULL,
  `MemberTelephone` varchar(255) DEFAULT NULL,
  `MemberEmail` varchar(255) DEFAULT NULL,
  `MemberDelstate` bigint NOT NULL DEFAULT 0,
  `MemberRemark` text,
  `MemberBirthday` datetime DEFAULT NULL,
  `RankID` bigint NOT NULL DEFAULT -1,
  PRIMARY KEY (`MemberId`),
  KEY `Idx_HisMember_Ident` (`ShopId`,`MemberType`,`MemberIdent`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `hismembergroup` (
  `GroupID` int NOT NULL AUTO_INCREMENT,
  `ShopID` int NOT NULL DEFAULT 0,
  `GroupName` varchar(30) DEFAULT NULL,
  `GroupRemark` varchar(255) DEFAULT NULL,
  `IsReadonly` bit(1) NOT NULL DEFAULT b'0',
  `ParentID` int NOT NULL DEFAULT 0,
  `FilterSql` longtext,
  PRIMARY KEY (`GroupID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `hismembersystemrank` (
  `RankId` int NOT NULL AUTO_INCREMENT,
  `RankName` varchar(50) DEFAULT NULL,
  `RecencyFrom` datetime DEFAULT NULL,
  `MonetaryMinValue` double NOT NULL DEFAULT 0,
  `MonetaryMaxValue` double NOT NULL DEFAULT 0,
  `ShopId` int NOT NULL DEFAULT 0,
  `IsDefault` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`RankId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `groupcondition` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `GroupID` int NOT NULL DEFAULT 0,
  `Filed` varchar(255) DEFAULT NULL,
  `Val` longtext,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `sms` (
  `SmsID` int NOT NULL AUTO_INCREMENT,
  `SmsContent` longtext,
  `SmsSendTime` datetime DEFAULT NULL,
  `SendNum` int NOT NULL DEFAULT 0,
  `ShopID` int NOT NULL DEFAULT 0,
  `SmsType` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`SmsID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `hismembersms` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `MemberID` int NOT NULL DEFAULT 0,
  `SmsID` int NOT NULL DEFAULT 0,
  `MemberMobile` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`ID`),
  KEY `Idx_HisMemberSMS_MemberID` (`MemberID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

-- Marketing tables the DAL joins (SMSent.GetByType)
CREATE TABLE IF NOT EXISTS `buyergroup` (
  `GroupId` bigint NOT NULL AUTO_INCREMENT,
  `ShopID` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`GroupId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `promotionlogs` (
  `LogId` bigint NOT NULL AUTO_INCREMENT,
  `GroupId` bigint NOT NULL DEFAULT 0,
  PRIMARY KEY (`LogId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `checklog` (
  `LogId` bigint NOT NULL AUTO_INCREMENT,
  `ShopId` int NOT NULL DEFAULT 0,
  `TradeNo` varchar(100) DEFAULT NULL,
  `OrderNo` varchar(100) DEFAULT NULL,
  `DlyBillStatus` int NOT NULL DEFAULT 0,
  `ShipBillStatus` int NOT NULL DEFAULT 0,
  `CheckDesc` varchar(255) DEFAULT NULL,
  `CheckType` int NOT NULL DEFAULT 0,
  `CheckTime` datetime DEFAULT NULL,
  `IsRead` bit(1) NOT NULL DEFAULT b'0',
  PRIMARY KEY (`LogId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `appconfig` (
  `ConfigId` bigint NOT NULL AUTO_INCREMENT,
  `CKey` varchar(100) NOT NULL DEFAULT '',
  `CValue` text,
  `ShopId` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`ConfigId`),
  KEY `Idx_AppConfig_CKey` (`CKey`,`ShopId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `blackwords` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `BlackWord` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `tdauth` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `LicId` varchar(100) DEFAULT NULL,
  `Token` varchar(100) DEFAULT NULL,
  `NodeId` varchar(100) DEFAULT NULL,
  `Mac` varchar(100) DEFAULT NULL,
  `TaoPaiNum` int NOT NULL DEFAULT 0,
  `DuoPaiNum` int NOT NULL DEFAULT 0,
  `DuoTaoNum` int NOT NULL DEFAULT 0,
  `OnlineTime` double NOT NULL DEFAULT 0,
  `Serial` double NOT NULL DEFAULT 0,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `shippingsetting` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `ShopId` int NOT NULL DEFAULT 0,
  `OrderNum` bit(1) NOT NULL DEFAULT b'0',
  `SendTime` bit(1) NOT NULL DEFAULT b'0',
  `BuyerName` bit(1) NOT NULL DEFAULT b'0',
  `BuyerID` bit(1) NOT NULL DEFAULT b'0',
  `BuyerPhone` bit(1) NOT NULL DEFAULT b'0',
  `BuyerTelephone` bit(1) NOT NULL DEFAULT b'0',
  `BuyerAdd` bit(1) NOT NULL DEFAULT b'0',
  `BuyerMessage` bit(1) NOT NULL DEFAULT b'0',
  `SellerName` bit(1) NOT NULL DEFAULT b'0',
  `SellerID` bit(1) NOT NULL DEFAULT b'0',
  `SellerPhone` bit(1) NOT NULL DEFAULT b'0',
  `SellerTelephone` bit(1) NOT NULL DEFAULT b'0',
  `SellerAdd` bit(1) NOT NULL DEFAULT b'0',
  `SellerMessage` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseIndex` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseNum` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseCount` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseName` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseAtt` bit(1) NOT NULL DEFAULT b'0',
  `MerchandisePrice` bit(1) NOT NULL DEFAULT b'0',
  `MerchandisePostPrice` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseAllPrice` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseAllCount` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseAllPostPrice` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseAllDisCount` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseAllPostAndAllPrice` bit(1) NOT NULL DEFAULT b'0',
  `MerchandiseDiscount` bit(1) NOT NULL DEFAULT b'0',
  `MerchandisePic` bit(1) NOT NULL DEFAULT b'0',
  `ShopName` bit(1) NOT NULL DEFAULT b'0',
  `ShopURL` bit(1) NOT NULL DEFAULT b'0',
  `Destination` bit(1) NOT NULL DEFAULT b'0',
  `TitleSize` int NOT NULL DEFAULT 0,
  `ContentSize` int NOT NULL DEFAULT 0,
  `DlyCompany` bit(1) NOT NULL DEFAULT b'0',
  `DlyNum` bit(1) NOT NULL DEFAULT b'0',
  `CodFee` bit(1) NOT NULL DEFAULT b'0',
  `InvoiceTitle` bit(1) NOT NULL DEFAULT b'0',
  `QRCode` bit(1) NOT NULL DEFAULT b'0',
  `PackageQRCode` bit(1) DEFAULT b'0',
  `CreateDate` bit(1) DEFAULT b'0',
  `ProductURL` bit(1) DEFAULT b'0',
  `FontStyle` varchar(20) DEFAULT '斜体',
  PRIMARY KEY (`ID`),
  KEY `Idx_ShippingSetting_ShopId` (`ShopId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `deliverybillsetting` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `ShopId` int NOT NULL DEFAULT 0,
  `PrintMode` varchar(50) DEFAULT NULL,
  `PrintPageNo` varchar(50) DEFAULT NULL,
  `PrintBarcode` varchar(50) DEFAULT NULL,
  `OrderNo` varchar(50) DEFAULT NULL,
  `DecimalPosition` varchar(50) DEFAULT NULL,
  `MarginLeft` varchar(50) DEFAULT NULL,
  `MarginTop` varchar(50) DEFAULT NULL,
  `PaperType` varchar(50) DEFAULT NULL,
  `PrintStub` varchar(50) DEFAULT NULL,
  `PageWidth` varchar(50) DEFAULT NULL,
  `PageHeight` varchar(50) DEFAULT NULL,
  `BillCountPerPage` varchar(50) DEFAULT NULL,
  `Orientation` varchar(50) DEFAULT NULL,
  PRIMARY KEY (`ID`),
  KEY `Idx_DeliveryBillSetting_ShopId` (`ShopId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `listfilter` (
  `ListIdent` int NOT NULL,
  `Caption` varchar(255) NOT NULL,
  `FilterString` text,
  PRIMARY KEY (`ListIdent`,`Caption`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `reachable` (
  `ReachableId` bigint NOT NULL AUTO_INCREMENT,
  `SourceId` bigint NOT NULL DEFAULT 0,
  `TargetId` bigint NOT NULL DEFAULT 0,
  `UpdateTime` datetime DEFAULT NULL,
  `CoverRemark` varchar(1000) DEFAULT NULL,
  `UncoverRemark` varchar(1000) DEFAULT NULL,
  `AccountNo` varchar(100) DEFAULT NULL,
  `CompanyCode` varchar(100) DEFAULT NULL,
  `CompanyId` bigint NOT NULL DEFAULT 0,
  `CompanyName` varchar(100) DEFAULT NULL,
  `FullName` varchar(255) DEFAULT NULL,
  `RegMailNo` varchar(255) NOT NULL DEFAULT '',
  `WangwangId` varchar(100) DEFAULT NULL,
  PRIMARY KEY (`ReachableId`),
  KEY `Idx_Reachable_Route` (`SourceId`,`TargetId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `productpos` (
  `PosId` int NOT NULL AUTO_INCREMENT,
  `BN` varchar(100) DEFAULT NULL,
  `Pos` varchar(100) DEFAULT NULL,
  PRIMARY KEY (`PosId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `apiservers` (
  `ServerId` int NOT NULL,
  `ServerAddress` varchar(255) DEFAULT NULL,
  PRIMARY KEY (`ServerId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

-- Tables created by 014 DbUpdater (newest shape)
CREATE TABLE IF NOT EXISTS `dzmddlybillno` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `DlyBillNo` varchar(50) DEFAULT NULL,
  `TBCode` varchar(100) DEFAULT NULL,
  `ShopID` int DEFAULT NULL,
  `IsShipped` bit(1) DEFAULT b'0',
  `CreateTime` datetime DEFAULT current_timestamp(),
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `dzmddlybillnoguid` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `DlyBillNoGuid` varchar(150) DEFAULT NULL,
  `DlyBillNo` varchar(50) DEFAULT NULL,
  `TBCode` varchar(100) DEFAULT NULL,
  `ShopID` int DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `citycodes` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `Province` varchar(50) DEFAULT NULL,
  `CityName` varchar(50) DEFAULT NULL,
  `CityCode` varchar(10) DEFAULT NULL,
  PRIMARY KEY (`ID`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `tradetracestatus` (
  `ID` bigint NOT NULL AUTO_INCREMENT,
  `TradeId` int DEFAULT NULL,
  `CreateTime` datetime DEFAULT NULL,
  `Status` varchar(100) DEFAULT NULL,
  `TradeNo` varchar(100) DEFAULT NULL,
  PRIMARY KEY (`ID`),
  UNIQUE KEY `Idx_TradeTraceStatus_TradeId` (`TradeId`),
  KEY `Idx_TradeTraceStatus_TradeNo` (`TradeNo`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `oplog` (
  `OpLogId` bigint NOT NULL AUTO_INCREMENT,
  `OpId` bigint NOT NULL,
  `OpType` tinyint NOT NULL DEFAULT 0,
  `OpDesc` varchar(255) DEFAULT NULL,
  `CreateTime` datetime NOT NULL DEFAULT current_timestamp(),
  PRIMARY KEY (`OpLogId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `mergedtrade` (
  `MergedId` bigint NOT NULL AUTO_INCREMENT,
  `ShopId` int DEFAULT NULL,
  `ShopType` varchar(30) DEFAULT NULL,
  `BuyerIdent` varchar(50) DEFAULT NULL,
  `ReceiverName` varchar(50) DEFAULT NULL,
  `ReceiverState` varchar(50) DEFAULT NULL,
  `ReceiverCity` varchar(50) DEFAULT NULL,
  `ReceiverDistrict` varchar(50) DEFAULT NULL,
  `ReceiverAddress` varchar(255) DEFAULT NULL,
  `ReceiverZip` varchar(50) DEFAULT NULL,
  `ReceiverMobile` varchar(80) DEFAULT NULL,
  `ReceiverPhone` varchar(30) DEFAULT NULL,
  `RegionId` int DEFAULT NULL,
  `CreateTime` datetime NOT NULL DEFAULT current_timestamp(),
  `Type` varchar(50) NOT NULL DEFAULT '',
  `Status` tinyint NOT NULL DEFAULT 0,
  `MergedCode` varchar(50) NOT NULL DEFAULT '',
  PRIMARY KEY (`MergedId`),
  KEY `Idx_MergedTrade_Type` (`Type`),
  KEY `Idx_MergedTrade_ShopId` (`ShopId`),
  KEY `Idx_MergedTrade_BuyerIdent` (`BuyerIdent`),
  KEY `Idx_MergedTrade_CreateTime` (`CreateTime`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `package` (
  `PackageId` bigint NOT NULL AUTO_INCREMENT,
  `MergedId` bigint NOT NULL,
  `InvoiceTitle` varchar(255) NOT NULL DEFAULT '',
  `DiscountFee` float NOT NULL DEFAULT 0,
  `PayFeeTotal` float NOT NULL DEFAULT 0,
  `PostFee` float NOT NULL DEFAULT 0,
  `TotalCash` float NOT NULL DEFAULT 0,
  `SellerRecv` float NOT NULL DEFAULT 0,
  `BuyerRecvRefund` float NOT NULL DEFAULT 0,
  `GoodsAmount` int NOT NULL DEFAULT 0,
  `GoodsMoney` float NOT NULL DEFAULT 0,
  `PrintNo` bigint NOT NULL DEFAULT -1,
  `DlyBillStatus` tinyint NOT NULL DEFAULT 0,
  `ShipBillStatus` tinyint NOT NULL DEFAULT 0,
  `ShipStatus` tinyint NOT NULL DEFAULT 0,
  `DlyCorpCode` varchar(20) NOT NULL DEFAULT '',
  `DlyCorp` varchar(50) NOT NULL DEFAULT '',
  `DlyBillNo` varchar(50) NOT NULL DEFAULT '',
  `MailnoPosition` varchar(50) DEFAULT NULL,
  `DlyForm` varchar(50) NOT NULL DEFAULT '',
  `GoodsTitle` varchar(255) NOT NULL DEFAULT '',
  `RefundStatus` tinyint NOT NULL DEFAULT 0,
  `CodFee` float NOT NULL DEFAULT 0,
  `CodStatus` varchar(50) NOT NULL DEFAULT '',
  `Memo1` varchar(255) NOT NULL DEFAULT '',
  `Memo2` varchar(255) NOT NULL DEFAULT '',
  `IsDelete` bit(1) DEFAULT b'0',
  `ConsignTime` datetime DEFAULT NULL,
  `LastUpdateTime` datetime DEFAULT NULL,
  `Status` tinyint NOT NULL DEFAULT 0,
  `IssueStatus` tinyint NOT NULL DEFAULT 0,
  `PackageCenterCode` varchar(50) DEFAULT NULL,
  `PackageCenterName` varchar(50) DEFAULT NULL,
  PRIMARY KEY (`PackageId`),
  KEY `Idx_Package_DlyBillStatus` (`DlyBillStatus`),
  KEY `Idx_Package_ShipBillStatus` (`ShipBillStatus`),
  KEY `Idx_Package_ShipStatus` (`ShipStatus`),
  KEY `Idx_Package_MergedId` (`MergedId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `packageitem` (
  `ItemId` bigint NOT NULL AUTO_INCREMENT,
  `PackageId` bigint NOT NULL,
  `TradeId` bigint NOT NULL,
  `OrderId` bigint NOT NULL,
  `GoodsId` varchar(50) NOT NULL DEFAULT '',
  `AdjustPrice` float NOT NULL DEFAULT 0,
  `DiscountFee` float NOT NULL DEFAULT 0,
  `DealCount` int NOT NULL DEFAULT 0,
  PRIMARY KEY (`ItemId`),
  KEY `Idx_Order_PackageId` (`PackageId`),
  KEY `Idx_Order_GoodsId` (`GoodsId`),
  KEY `Idx_Order_OrderGoods` (`TradeId`,`OrderId`,`GoodsId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `packagereachable` (
  `ReachableId` int NOT NULL AUTO_INCREMENT,
  `SourceId` bigint NOT NULL,
  `TargetId` bigint NOT NULL,
  `UpdateTime` datetime NOT NULL,
  `CorpId` int NOT NULL,
  `PartnerId` bigint NOT NULL,
  `Reachable` int NOT NULL,
  `ServiceType` bigint NOT NULL,
  `ErrorCode` varchar(200) NOT NULL,
  PRIMARY KEY (`ReachableId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `smartwltrades` (
  `TradeNo` varchar(60) NOT NULL,
  `IsSubmit` bit(1) NOT NULL,
  `SmartwlTime` datetime NOT NULL,
  PRIMARY KEY (`TradeNo`),
  KEY `Idx_SmartwlTrades_SmartwlTime` (`SmartwlTime`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `printrecords` (
  `ID` int NOT NULL AUTO_INCREMENT,
  `DlyCorpCode` varchar(20) DEFAULT NULL,
  `DlyCorp` varchar(100) DEFAULT NULL,
  `DlyBillNo` varchar(100) NOT NULL,
  `ReceiverAddress` varchar(255) NOT NULL,
  `BillType` varchar(20) NOT NULL,
  `MergeBillNo` varchar(500) DEFAULT NULL,
  `IsMerge` bit(1) NOT NULL,
  `PrintNo` varchar(255) NOT NULL,
  `TradeNo` varchar(100) NOT NULL,
  `CreateTime` datetime NOT NULL,
  PRIMARY KEY (`ID`),
  KEY `Idx_PrintRecord_TradeNo` (`TradeNo`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `notice` (
  `Id` int NOT NULL AUTO_INCREMENT,
  `NoticeType` varchar(50) NOT NULL DEFAULT '',
  `Account` varchar(50) NOT NULL DEFAULT '',
  `MsgId` bigint NOT NULL,
  `MsgJson` varchar(4000) DEFAULT '',
  `IsReader` bit(1) DEFAULT b'0',
  `ExpireTime` datetime DEFAULT NULL,
  PRIMARY KEY (`Id`),
  UNIQUE KEY `idx_notic` (`NoticeType`,`Account`,`MsgId`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `tradefilter` (
  `GroupId` int NOT NULL AUTO_INCREMENT,
  `ShopId` int NOT NULL,
  `GroupName` varchar(100) NOT NULL DEFAULT '',
  `IsLeafNode` bit(1) NOT NULL,
  `ParentId` int NOT NULL,
  `FilterSql` varchar(2000) NOT NULL DEFAULT '',
  `Level` int NOT NULL,
  `IsReadOnly` bit(1) NOT NULL DEFAULT b'0',
  `Desc` varchar(200) NOT NULL DEFAULT '',
  PRIMARY KEY (`GroupId`),
  KEY `INDEX_ShopId` (`ShopId`,`ParentId`,`GroupName`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `dlyoperaterecords` (
  `id` bigint NOT NULL AUTO_INCREMENT,
  `ShopType` varchar(30) NOT NULL,
  `ShopIdent` varchar(50) NOT NULL,
  `TradeNo` varchar(100) NOT NULL,
  `DlyForm` varchar(100) NOT NULL,
  `DlyBillNo` varchar(120) NOT NULL,
  `CreateDate` bigint NOT NULL,
  `OperateType` tinyint(1) NOT NULL,
  `Status` tinyint(1) NOT NULL,
  PRIMARY KEY (`id`),
  KEY `Idx_dlyoperaterecords_tradeNo` (`ShopType`,`ShopIdent`,`TradeNo`),
  KEY `Idx_dlyoperaterecords_createDate` (`CreateDate`),
  KEY `Idx__dlyoperaterecords_operate` (`ShopType`,`ShopIdent`,`OperateType`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `importtradeno` (
  `Id` bigint NOT NULL AUTO_INCREMENT,
  `IsEnable` bit(1) DEFAULT NULL,
  `DlyNo` varchar(100) NOT NULL,
  `DlyForm` varchar(100) NOT NULL,
  PRIMARY KEY (`Id`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `jdareas` (
  `AreaId` int NOT NULL,
  `Status` int NOT NULL,
  `AreaName` varchar(100) NOT NULL,
  `Level` int NOT NULL,
  `ParentId` int NOT NULL,
  PRIMARY KEY (`AreaId`),
  KEY `Index_AreaName` (`AreaName`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `smartrecords` (
  `Id` bigint NOT NULL,
  `DlyBillNo` varchar(100) NOT NULL,
  `CpCode` varchar(100) NOT NULL,
  `DlyCorp` varchar(100) NOT NULL,
  `TradeNo` varchar(150) NOT NULL,
  `CreateTime` datetime NOT NULL,
  `IsSuccess` bit(1) NOT NULL,
  `Desc` varchar(500) NOT NULL,
  `ShopType` varchar(50) NOT NULL,
  PRIMARY KEY (`Id`),
  KEY `tradeNo_index` (`TradeNo`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `invoice` (
  `TradeNo` varchar(150) NOT NULL,
  `PlatformTid` varchar(100) NOT NULL,
  `ShopIdent` varchar(50) NOT NULL,
  `SerialNo` varchar(100) NOT NULL,
  `PlatformCode` varchar(50) NOT NULL,
  `InvoiceDate` bigint NOT NULL,
  `FilePath` varchar(300) NOT NULL,
  `PayeeRegisterNo` varchar(500) NOT NULL,
  `InvoiceNo` varchar(300) NOT NULL,
  `PayerRegisterNo` varchar(300) NOT NULL,
  `PayerName` varchar(200) NOT NULL,
  `Memo` varchar(300) NOT NULL,
  `Status` int NOT NULL,
  `TriggerStatus` varchar(50) NOT NULL,
  `IvoiceKind` int NOT NULL,
  `BusinessType` int NOT NULL,
  `InvoiceType` int NOT NULL,
  `InvoiceAmount` decimal(20,0) NOT NULL,
  `SumPrice` decimal(20,0) NOT NULL,
  `SumTax` decimal(20,0) NOT NULL,
  `LastModify` bigint NOT NULL,
  `InvoiceItems` varchar(4096) NOT NULL,
  `QrCode` varchar(500) NOT NULL,
  `DeviceNo` varchar(300) NOT NULL,
  `AntiFakeCode` varchar(300) NOT NULL,
  `InvoiceCode` varchar(300) NOT NULL,
  `CipherText` varchar(500) NOT NULL,
  PRIMARY KEY (`TradeNo`),
  KEY `PlatformCode_TradeNo_Index` (`PlatformTid`,`PlatformCode`),
  KEY `SerialNo_Index` (`SerialNo`),
  KEY `LastModify_Index` (`LastModify`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `invoicesetting` (
  `ShopIdent` varchar(50) NOT NULL,
  `PlatformCode` varchar(50) NOT NULL,
  `PayeeAddress` varchar(300) NOT NULL,
  `PayeeName` varchar(300) NOT NULL,
  `PayeeOperator` varchar(100) NOT NULL,
  `PayeeRegisterNo` varchar(300) NOT NULL,
  `CreateDate` bigint NOT NULL,
  `LastModify` bigint NOT NULL,
  `InvoiceShopIdent` varchar(50) NOT NULL,
  PRIMARY KEY (`ShopIdent`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `tb_sku` (
  `Oid` bigint NOT NULL,
  `SkuId` bigint NOT NULL,
  `CreateTime` bigint NOT NULL,
  PRIMARY KEY (`Oid`),
  KEY `idx_tb_sku_createtime` (`CreateTime`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `tradeexpand` (
  `TradeNo` varchar(100) NOT NULL,
  `Content` mediumtext NOT NULL,
  PRIMARY KEY (`TradeNo`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

CREATE TABLE IF NOT EXISTS `tradeattr` (
  `TradeNo` bigint NOT NULL,
  `CutoffMinutes` bigint NOT NULL,
  `ThreePlTiming` bit(1) NOT NULL,
  `CollectTime` datetime NOT NULL,
  `EsDate` datetime NOT NULL,
  `DeliveryCps` varchar(100) NOT NULL,
  `DeliveryTime` datetime NOT NULL,
  `SignTime` datetime NOT NULL,
  `ErpHold` varchar(50) NOT NULL,
  `TmallDelivery` bit(1) NOT NULL,
  `EsTime` int NOT NULL,
  `CnService` varchar(100) NOT NULL,
  `SendTime` datetime NOT NULL,
  PRIMARY KEY (`TradeNo`)
) ENGINE=InnoDB DEFAULT CHARSET=utf8;

-- Views
CREATE OR REPLACE VIEW `v_packageitem` AS
SELECT A.`ItemId`,A.`PackageId`,A.`TradeId`,A.`OrderId`,A.`GoodsId`,B.`SellCode`,B.`StockCode`,
   A.`AdjustPrice`,A.`DiscountFee`,B.`StockAttr`,B.`DealPrice`,A.`DealCount`,
   B.`ItemName` AS `GoodsName`,B.`RefundState`,B.`RefundStateDesc`,B.`OriginalName`,
   C.`TradeNo`,C.`BuyerRemark`,C.`SellerRemark`
FROM `PackageItem` A
INNER JOIN `order` B ON A.`OrderId` = B.`OrderId` AND A.`GoodsId`=B.`ItemCode`
INNER JOIN `Trade` C ON A.`TradeId` = C.`TradeId`;

-- Per-member figures from the carried-over trades (tradehistory.MemberID) and the SMS sent to the
-- member. MemberIntegral and MemberExp are the member's total spend, the figure BLL HisMember.UpdateRank
-- matches against the ranks.
CREATE OR REPLACE VIEW `v_hismemberextend` AS
SELECT M.`MemberId`,
   IFNULL(T.`Spend`, 0) AS `MemberIntegral`,
   IFNULL(T.`Spend`, 0) AS `MemberExp`,
   IFNULL(T.`OrderNum`, 0) AS `MemberOrderNum`,
   IFNULL(T.`GoodsNum`, 0) AS `MemberGoodsNum`,
   IFNULL(T.`OneWeek`, 0) AS `MemberBuyFrequencyOneWeek`,
   IFNULL(T.`OneMonth`, 0) AS `MemberBuyFrequencyOneMonth`,
   IFNULL(T.`ThreeMonth`, 0) AS `MemberBuyFrequencyThreeMonth`,
   T.`LastBuy` AS `MemberLastBuyTime`,
   T.`FirstBuy` AS `MemberFirstBuyTime`,
   IFNULL(S.`OneWeek`, 0) AS `MemberMessageOneWeek`,
   IFNULL(S.`OneMonth`, 0) AS `MemberMessageOneMonth`,
   IFNULL(S.`ThreeMonth`, 0) AS `MemberMessageThreeMonth`
FROM `hismember` M
LEFT JOIN (SELECT `MemberID`, SUM(`GoodsMoney`) AS `Spend`, COUNT(*) AS `OrderNum`, SUM(`GoodsAmount`) AS `GoodsNum`,
      SUM(`CreateTime` >= NOW() - INTERVAL 7 DAY) AS `OneWeek`,
      SUM(`CreateTime` >= NOW() - INTERVAL 1 MONTH) AS `OneMonth`,
      SUM(`CreateTime` >= NOW() - INTERVAL 3 MONTH) AS `ThreeMonth`,
      MAX(`CreateTime`) AS `LastBuy`, MIN(`CreateTime`) AS `FirstBuy`
   FROM `tradehistory` GROUP BY `MemberID`) T ON T.`MemberID` = M.`MemberId`
LEFT JOIN (SELECT K.`MemberID`,
      SUM(J.`SmsSendTime` >= NOW() - INTERVAL 7 DAY) AS `OneWeek`,
      SUM(J.`SmsSendTime` >= NOW() - INTERVAL 1 MONTH) AS `OneMonth`,
      SUM(J.`SmsSendTime` >= NOW() - INTERVAL 3 MONTH) AS `ThreeMonth`
   FROM `hismembersms` K INNER JOIN `sms` J ON J.`SmsID` = K.`SmsID` GROUP BY K.`MemberID`) S ON S.`MemberID` = M.`MemberId`;
