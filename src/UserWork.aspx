<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="UserWork.aspx.cs" Inherits="TradeManage.UserWork" %>
<!DOCTYPE html>
<html>
<head><title>UserWork</title></head>
<body>
</body>
</html>
