<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ForGetPwd.aspx.cs" Inherits="TradeManage.ForGetPwd" %>
<!DOCTYPE html>
<html>
<head><title>ForGetPwd</title></head>
<body>
</body>
</html>
