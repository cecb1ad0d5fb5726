<%@ WebService Language="C#" CodeBehind="CangKuServer.asmx.cs" Class="TradeManage.CangKu.CangKuServer" %>
