<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="CG_GoodsMateList.aspx.cs" Inherits="TradeManage.CaiGou.CG_GoodsMateList" %>
<!DOCTYPE html>
<html>
<head><title>CG_GoodsMateList</title></head>
<body>
</body>
</html>
