<%@ Application Inherits="dravaria.Global" %>
