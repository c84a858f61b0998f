<%@ Application Inherits="IxbeNo.DE.Exchange.Web.MvcApplication" Language="C#" %>
