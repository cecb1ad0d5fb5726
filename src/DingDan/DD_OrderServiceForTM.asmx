<%@ WebService Language="C#" CodeBehind="DD_OrderServiceForTM.asmx.cs" Class="TradeManage.DingDan.DD_OrderServiceForTM" %>
