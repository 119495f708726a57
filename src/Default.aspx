<%@ Page language="c#" AutoEventWireup="false" Inherits="dravaria.Search.Main" %>
<html>
<head>
<meta http-equiv="Content-Type" content="text/html; charset=gb2312">
<title>壹家搜(Beta) -- 众网寻她，还是壹家</title>
<style>
body,td{font-family:Arial;font-size:12px}
.KeywordInput{font-size:14px;height:25px;width:378px;}
</style>
<script language="javascript" src="js/search.js"></script>
</head>
<body>
<div align="center" style="margin-top:100px">
<img border="0" src="images/logo3.jpg" width="164" height="80"><br><br>
<form action="/" method="get" name="dravaria" onsubmit="return ToSearch();" ID="Form1"><input type="text" name="k" size="56" class="KeywordInput"> <input type="image" align="absmiddle" border="0" src="Images/searchIcon.gif" width="69" height="25"><br><span style="color:red" id="loading"></span></form>
</div>
</body>
</html>
