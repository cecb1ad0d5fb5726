<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExpressListNew.aspx.cs" Inherits="TradeManage.SysManage.ExpressListNew" %>
<!DOCTYPE html>
<html>
<head><title>ExpressListNew</title></head>
<body>
</body>
</html>
