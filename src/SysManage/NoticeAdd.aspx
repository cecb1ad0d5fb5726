<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="NoticeAdd.aspx.cs" Inherits="TradeManage.SysManage.NoticeAdd" %>
<!DOCTYPE html>
<html>
<head><title>NoticeAdd</title></head>
<body>
</body>
</html>
