<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="WebForm1.aspx.cs" Inherits="Test.WebForm1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Table_1</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:TreeView ID="tvTest" runat="server" />
        <asp:ObjectDataSource ID="oDS" runat="server" />
    </form>
</body>
</html>
