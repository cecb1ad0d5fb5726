<%@ WebService Language="C#" CodeBehind="TJ_CountServer.asmx.cs" Class="TradeManage.TongJi.TJ_CountServer" %>
