<%@ Page Title="Change Password" Language="C#" MasterPageFile="~/Site.Master" AutoEventWireup="true" CodeBehind="ChangePasswordSuccess.aspx.cs" Inherits="Test.Account.ChangePasswordSuccess" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>Change Password</h2>
    <p>Your password has been changed.</p>
</asp:Content>
