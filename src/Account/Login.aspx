<%@ Page Title="Log In" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="Test.Account.Login" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Log In</h2>
    <p><asp:HyperLink ID="RegisterHyperLink" runat="server">Register</asp:HyperLink> if you don't have an account.</p>
    <asp:Login ID="LoginUser" runat="server" />
</asp:Content>
