<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_CheckConfig.aspx.cs" Inherits="TradeManage.CaiGou.CG_CheckConfig" %>
<!DOCTYPE html>
<html>
<head><title>CG_CheckConfig</title></head>
<body>
</body>
</html>
