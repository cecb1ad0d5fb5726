<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DepartMentListForTM.aspx.cs" Inherits="TradeManage.SysManage.DepartMentListForTM" %>
<!DOCTYPE html>
<html>
<head><title>DepartMentListForTM</title></head>
<body>
</body>
</html>
