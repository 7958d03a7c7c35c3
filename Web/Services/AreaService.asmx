<%@ WebService Language="C#" Class="DalroNia.Common.WebServices.AreaService, DalroNia" %>
