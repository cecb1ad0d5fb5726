<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="JC_UserWork.aspx.cs" Inherits="TradeManage.SysManage.JC_UserWork" %>
<!DOCTYPE html>
<html>
<head><title>JC_UserWork</title></head>
<body>
</body>
</html>
