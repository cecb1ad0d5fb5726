<%@ WebService Language="C#" CodeBehind="UserService.asmx.cs" Class="TradeManage.UserService" %>
