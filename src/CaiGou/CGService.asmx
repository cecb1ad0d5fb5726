<%@ WebService Language="C#" CodeBehind="CGService.asmx.cs" Class="TradeManage.CaiGou.CaiGouService" %>
