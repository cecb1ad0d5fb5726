<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_OrderWeightImport.aspx.cs" Inherits="TradeManage.DingDan.DD_OrderWeightImport" %>
<!DOCTYPE html>
<html>
<head><title>DD_OrderWeightImport</title></head>
<body>
</body>
</html>
