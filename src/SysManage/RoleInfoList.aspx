<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="RoleInfoList.aspx.cs" Inherits="TradeManage.SysManage.RoleInfoList" %>
<!DOCTYPE html>
<html>
<head><title>RoleInfoList</title></head>
<body>
</body>
</html>
