<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PostInfoTemp.aspx.cs" Inherits="TradeManage.SysManage.PostInfoTemp" %>
<!DOCTYPE html>
<html>
<head><title>PostInfoTemp</title></head>
<body>
</body>
</html>
