<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DepartMentList.aspx.cs" Inherits="TradeManage.SysManage.DepartMentList" %>
<!DOCTYPE html>
<html>
<head><title>DepartMentList</title></head>
<body>
</body>
</html>
