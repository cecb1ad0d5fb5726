<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CountryList.aspx.cs" Inherits="TradeManage.SysManage.CountryList" %>
<!DOCTYPE html>
<html>
<head><title>CountryList</title></head>
<body>
</body>
</html>
