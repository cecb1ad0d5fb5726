<%@ WebHandler Language="C#" CodeBehind="AjaxFileUpload.ashx.cs" Class="TradeManage.GlobalAshx.AjaxFileUpload" %>
