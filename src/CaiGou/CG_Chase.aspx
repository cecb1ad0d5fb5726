<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_Chase.aspx.cs" Inherits="TradeManage.CaiGou.CG_Chase" %>
<!DOCTYPE html>
<html>
<head><title>CG_Chase</title></head>
<body>
</body>
</html>
