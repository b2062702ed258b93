<%@ Application CodeBehind="Global.asax.cs" Inherits="Test.Global" Language="C#" %>
