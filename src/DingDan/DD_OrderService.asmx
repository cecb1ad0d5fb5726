<%@ WebService Language="C#" CodeBehind="DD_OrderService.asmx.cs" Class="TradeManage.DingDan.DD_OrderService" %>
