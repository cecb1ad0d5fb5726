<%@ WebService Language="C#" CodeBehind="HuoWuService.asmx.cs" Class="TradeManage.HuoWu.HuoWuService" %>
