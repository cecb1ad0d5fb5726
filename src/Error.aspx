<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Error.aspx.cs" Inherits="TradeManage.Error" %>
<!DOCTYPE html>
<html>
<head><title>Error</title></head>
<body>
</body>
</html>
