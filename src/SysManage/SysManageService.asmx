<%@ WebService Language="C#" CodeBehind="SysManageService.asmx.cs" Class="TradeManage.SysManage.SysManageService" %>
