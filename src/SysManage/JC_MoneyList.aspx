<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="JC_MoneyList.aspx.cs" Inherits="TradeManage.SysManage.JC_MoneyList" %>
<!DOCTYPE html>
<html>
<head><title>JC_MoneyList</title></head>
<body>
</body>
</html>
