<%@ Page language="c#" AutoEventWireup="false" Inherits="dravaria.SetKeyword" %>
