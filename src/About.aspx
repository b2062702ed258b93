<%@ Page Title="About" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="About.aspx.cs" Inherits="Test.About" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>About Test</h2>
</asp:Content>
