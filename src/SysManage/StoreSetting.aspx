<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StoreSetting.aspx.cs" Inherits="TradeManage.SysManage.StoreSetting" %>
<!DOCTYPE html>
<html>
<head><title>StoreSetting</title></head>
<body>
</body>
</html>
