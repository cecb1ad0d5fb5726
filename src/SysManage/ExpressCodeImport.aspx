<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ExpressCodeImport.aspx.cs" Inherits="TradeManage.SysManage.ExpressCodeImport" %>
<!DOCTYPE html>
<html>
<head><title>ExpressCodeImport</title></head>
<body>
</body>
</html>
