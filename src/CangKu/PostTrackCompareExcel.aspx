<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PostTrackCompareExcel.aspx.cs" Inherits="TradeManage.CangKu.PostTrackCompareExcel" %>
<!DOCTYPE html>
<html>
<head><title>PostTrackCompareExcel</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
