<%@ Application Codebehind="Global.asax.cs" Inherits="GLET_WebApi.WebApiApplication" Language="C#" %>
