<%@ WebService Language="C#" CodeBehind="Manage.asmx.cs" Class="TradeManage.SysManage.OA_Manage" %>
