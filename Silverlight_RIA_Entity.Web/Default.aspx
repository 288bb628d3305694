<%@ Page Language="C#" AutoEventWireup="true" Inherits="Silverlight_RIA_Entity.Web._Default" %>
<!DOCTYPE html>
<html>
<head>
    <title>Silverlight_RIA_Entity</title>
</head>
<body>
    <form id="form1" runat="server">
        <object data="data:application/x-silverlight-2," type="application/x-silverlight-2" width="100%" height="100%">
            <param name="source" value="ClientBin/Silverlight_RIA_Entity.xap" />
        </object>
    </form>
</body>
</html>
