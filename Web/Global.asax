<%@ Application Language="C#" Inherits="DalroNia.Web.Global" %>
