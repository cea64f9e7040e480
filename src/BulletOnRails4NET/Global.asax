<%@ Application Inherits="BulletOnRails4NET.MvcApplication" Language="C#" %>
