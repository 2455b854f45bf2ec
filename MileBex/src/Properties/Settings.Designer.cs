namespace MileBex.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.10.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<DockSiteLayout xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"ht" +
            "tp://www.w3.org/2001/XMLSchema\">\r\n\t<AutoHideHost />\r\n\t<Content xsi:type=\"SplitConta" +
            "iner\" UniqueId=\"ab4d2c6d-9ec1-4575-ac63-084daeaa8a27\" AutoHideSize=\"1016,652.7233" +
            "33333333\" DockedSize=\"1016,652.723333333333\" DocumentSize=\"1016,652.72333333333" +
            "3\" FloatingSize=\"1016,652.723333333333\" Size=\"1016,652.723333333333\" Orientation" +
            "=\"Vertical\">\r\n\t\t<UIElement xsi:type=\"SplitContainer\" UniqueId=\"91ee1e6c-83d6-42" +
            "ae-8777-0889c3154d90\" AutoHideSize=\"1016,652.723333333333\" DockedSize=\"1016,652." +
            "723333333333\" DocumentSize=\"1016,652.723333333333\" FloatingSize=\"1016,652.723333" +
            "333333\" Size=\"1016,652.723333333333\" Orientation=\"Horizontal\">\r\n\t\t\t<UIElement xs" +
            "i:type=\"SplitContainer\" UniqueId=\"4e555260-97dc-4718-a698-5923aaedf83b\" AutoHideSi" +
            "ze=\"200,652.723333333333\" DockedSize=\"221,652.723333333333\" DocumentSize=\"200,652" +
            ".723333333333\" FloatingSize=\"200,652.723333333333\" Size=\"221,652.723333333333\" Orie" +
            "ntation=\"Vertical\">\r\n\t\t\t\t<UIElement xsi:type=\"ToolWindowContainer\" UniqueId=\"71a16" +
            "2b0-6c87-451d-84a3-27444640ac02\" AutoHideSize=\"200,448.723333333333\" DockedSize=\"2" +
            "21,448.723333333333\" DocumentSize=\"200,448.723333333333\" FloatingSize=\"200,448.723" +
            "333333333\" Size=\"221,448.723333333333\" SelectedWindowUniqueId=\"f7ef23e9-ef14-42e3" +
            "-90ca-ce5ae7e92c7e\">\r\n\t\t\t\t\t<UIElement xsi:type=\"ToolWindowRef\" UniqueId=\"f7ef23e9-" +
            "ef14-42e3-90ca-ce5ae7e92c7e\" Name=\"NodeListView\" />\r\n\t\t\t\t</UIElement>\r\n\t\t\t\t<UIElemen" +
            "t xsi:type=\"ToolWindowContainer\" UniqueId=\"8624b6b8-4e21-4195-88ec-05b537bb8baf\" Au" +
            "toHideSize=\"200,200\" DockedSize=\"221,200\" DocumentSize=\"200,200\" FloatingSize=\"200," +
            "200\" Size=\"221,200\" SelectedWindowUniqueId=\"a32b5dca-3966-43b0-ac07-db0438bc7dc1\">\r" +
            "\n\t\t\t\t\t<UIElement xsi:type=\"ToolWindowRef\" UniqueId=\"a32b5dca-3966-43b0-ac07-db0438bc" +
            "7dc1\" Name=\"NodeInfoView\" />\r\n\t\t\t\t</UIElement>\r\n\t\t\t</UIElement>\r\n\t\t\t<UIElement xsi" +
            ":type=\"SplitContainer\" UniqueId=\"42a33167-6aee-4439-a5f7-8f2c23a43ca2\" AutoHideSiz" +
            "e=\"812,652.723333333333\" DockedSize=\"791,652.723333333333\" DocumentSize=\"812,448.7" +
            "23333333333\" FloatingSize=\"812,652.723333333333\" Size=\"791,652.723333333333\" Orient" +
            "ation=\"Vertical\">\r\n\t\t\t\t<UIElement xsi:type=\"Workspace\" UniqueId=\"838b4d7c-1e58-46" +
            "c5-98bc-99615e553b3e\" AutoHideSize=\"812,448.723333333333\" DockedSize=\"812,448.7233" +
            "33333333\" DocumentSize=\"791,448.723333333333\" FloatingSize=\"812,448.723333333333\"" +
            " Size=\"791,448.723333333333\">\r\n\t\t\t\t\t<Content xsi:type=\"TabbedMdiHost\">\r\n\t\t\t\t\t\t<Content" +
            " xsi:type=\"TabbedMdiContainer\" UniqueId=\"b0111ace-2d7a-42b4-8013-5cd697021771\" Au" +
            "toHideSize=\"791,448.723333333333\" DockedSize=\"791,448.723333333333\" DocumentSize=\"" +
            "791,448.723333333333\" FloatingSize=\"791,448.723333333333\" Size=\"791,448.723333333333" +
            "\" SelectedWindowUniqueId=\"9ab94374-ef6a-428b-83b7-0f1c795e51a6\" />\r\n\t\t\t\t\t</Content>\r" +
            "\n\t\t\t\t</UIElement>\r\n\t\t\t\t<UIElement xsi:type=\"ToolWindowContainer\" UniqueId=\"7e8a464" +
            "c-e598-4aef-aede-e4b569d6e9d8\" AutoHideSize=\"812,200\" DockedSize=\"791,200\" Document" +
            "Size=\"812,200\" FloatingSize=\"812,200\" Size=\"791,200\" SelectedWindowUniqueId=\"41d265" +
            "64-a945-4fd5-bd65-5355e4476c75\">\r\n\t\t\t\t\t<UIElement xsi:type=\"ToolWindowRef\" Uniqu" +
            "eId=\"41d26564-a945-4fd5-bd65-5355e4476c75\" Name=\"TelegramLogView\" />\r\n\t\t\t\t\t<UIElem" +
            "ent xsi:type=\"ToolWindowRef\" UniqueId=\"ac528bf6-80f5-4b67-9c13-8d3a77e740e0\" Name=\"Re" +
            "manView\" />\r\n\t\t\t\t</UIElement>\r\n\t\t\t</UIElement>\r\n\t\t\t<UIElement xsi:type=\"ToolWindowCo" +
            "ntainer\" UniqueId=\"c4be26fb-5cef-48c4-a453-f105b663c5a8\" AutoHideSize=\"200,200\" Dock" +
            "edSize=\"200,200\" DocumentSize=\"200,200\" FloatingSize=\"200,200\" Size=\"200,200\" Selec" +
            "tedWindowUniqueId=\"00000000-0000-0000-0000-000000000000\" />\r\n\t\t</UIElement>\r\n\t\t<UIElement " +
            "xsi:type=\"ToolWindowContainer\" UniqueId=\"f110a02f-f818-4088-a033-5fbc17a70098\" AutoHi" +
            "deSize=\"1016,200\" DockedSize=\"1016,200\" DocumentSize=\"1016,200\" FloatingSize=\"1016," +
            "200\" Size=\"1016,200\" SelectedWindowUniqueId=\"00000000-0000-0000-0000-000000000000\" />" +
            "\r\n\t</Content>\r\n\t<RaftingHosts />\r\n\t<ToolWindows>\r\n\t\t<ToolWindow UniqueId=\"f7ef23e9" +
            "-ef14-42e3-90ca-ce5ae7e92c7e\" AutoHideSize=\"200,448.723333333333\" DockedSize=\"220,44" +
            "8.723333333333\" DocumentSize=\"200,448.723333333333\" FloatingSize=\"200,448.723333333" +
            "333\" Size=\"220,448.723333333333\" IsOpen=\"true\" Name=\"NodeListView\" Title=\"Node Lis" +
            "t\" LastState=\"Docked\" State=\"Docked\" />\r\n\t\t<ToolWindow UniqueId=\"a32b5dca-3966-43b0" +
            "-ac07-db0438bc7dc1\" AutoHideSize=\"200,200\" DockedSize=\"220,200\" DocumentSize=\"200,20" +
            "0\" FloatingSize=\"200,200\" Size=\"220,200\" IsOpen=\"true\" Name=\"NodeInfoView\" Title=" +
            "\"Node Properties\" LastState=\"Docked\" State=\"Docked\" />\r\n\t\t<ToolWindow UniqueId=\"ac5" +
            "28bf6-80f5-4b67-9c13-8d3a77e740e0\" AutoHideSize=\"1016,200\" DockedSize=\"792,200\" Doc" +
            "umentSize=\"1016,200\" FloatingSize=\"1016,200\" Size=\"792,200\" IsOpen=\"true\" Name=\"Rem" +
            "anView\" Title=\"RemoteManagement Log\" LastState=\"Docked\" State=\"Docked\" />\r\n\t\t<ToolWin" +
            "dow UniqueId=\"41d26564-a945-4fd5-bd65-5355e4476c75\" AutoHideSize=\"1016,200\" DockedSiz" +
            "e=\"792,200\" DocumentSize=\"1016,200\" FloatingSize=\"1016,200\" Size=\"792,200\" IsOpen=\"t" +
            "rue\" Name=\"TelegramLogView\" Title=\"Telegram Log\" LastState=\"Docked\" State=\"Docked\" />" +
            "\r\n\t</ToolWindows>\r\n</DockSiteLayout>")]
        public string Layout {
            get {
                return ((string)(this["Layout"]));
            }
            set {
                this["Layout"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("<DockSiteLayout xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"ht" +
            "tp://www.w3.org/2001/XMLSchema\">\r\n\t<AutoHideHost />\r\n\t<Content xsi:type=\"SplitConta" +
            "iner\" UniqueId=\"ab4d2c6d-9ec1-4575-ac63-084daeaa8a27\" AutoHideSize=\"1016,652.7233" +
            "33333333\" DockedSize=\"1016,652.723333333333\" DocumentSize=\"1016,652.72333333333" +
            "3\" FloatingSize=\"1016,652.723333333333\" Size=\"1016,652.723333333333\" Orientation" +
            "=\"Vertical\">\r\n\t\t<UIElement xsi:type=\"SplitContainer\" UniqueId=\"91ee1e6c-83d6-42" +
            "ae-8777-0889c3154d90\" AutoHideSize=\"1016,652.723333333333\" DockedSize=\"1016,652." +
            "723333333333\" DocumentSize=\"1016,652.723333333333\" FloatingSize=\"1016,652.723333" +
            "333333\" Size=\"1016,652.723333333333\" Orientation=\"Horizontal\">\r\n\t\t\t<UIElement xs" +
            "i:type=\"SplitContainer\" UniqueId=\"4e555260-97dc-4718-a698-5923aaedf83b\" AutoHideSi" +
            "ze=\"200,652.723333333333\" DockedSize=\"221,652.723333333333\" DocumentSize=\"200,652" +
            ".723333333333\" FloatingSize=\"200,652.723333333333\" Size=\"221,652.723333333333\" Orie" +
            "ntation=\"Vertical\">\r\n\t\t\t\t<UIElement xsi:type=\"ToolWindowContainer\" UniqueId=\"71a16" +
            "2b0-6c87-451d-84a3-27444640ac02\" AutoHideSize=\"200,448.723333333333\" DockedSize=\"2" +
            "21,448.723333333333\" DocumentSize=\"200,448.723333333333\" FloatingSize=\"200,448.723" +
            "333333333\" Size=\"221,448.723333333333\" SelectedWindowUniqueId=\"f7ef23e9-ef14-42e3" +
            "-90ca-ce5ae7e92c7e\">\r\n\t\t\t\t\t<UIElement xsi:type=\"ToolWindowRef\" UniqueId=\"f7ef23e9-" +
            "ef14-42e3-90ca-ce5ae7e92c7e\" Name=\"NodeListView\" />\r\n\t\t\t\t</UIElement>\r\n\t\t\t\t<UIElemen" +
            "t xsi:type=\"ToolWindowContainer\" UniqueId=\"8624b6b8-4e21-4195-88ec-05b537bb8baf\" Au" +
            "toHideSize=\"200,200\" DockedSize=\"221,200\" DocumentSize=\"200,200\" FloatingSize=\"200," +
            "200\" Size=\"221,200\" SelectedWindowUniqueId=\"a32b5dca-3966-43b0-ac07-db0438bc7dc1\">\r" +
            "\n\t\t\t\t\t<UIElement xsi:type=\"ToolWindowRef\" UniqueId=\"a32b5dca-3966-43b0-ac07-db0438bc" +
            "7dc1\" Name=\"NodeInfoView\" />\r\n\t\t\t\t</UIElement>\r\n\t\t\t</UIElement>\r\n\t\t\t<UIElement xsi" +
            ":type=\"SplitContainer\" UniqueId=\"42a33167-6aee-4439-a5f7-8f2c23a43ca2\" AutoHideSiz" +
            "e=\"812,652.723333333333\" DockedSize=\"791,652.723333333333\" DocumentSize=\"812,448.7" +
            "23333333333\" FloatingSize=\"812,652.723333333333\" Size=\"791,652.723333333333\" Orient" +
            "ation=\"Vertical\">\r\n\t\t\t\t<UIElement xsi:type=\"Workspace\" UniqueId=\"838b4d7c-1e58-46" +
            "c5-98bc-99615e553b3e\" AutoHideSize=\"812,448.723333333333\" DockedSize=\"812,448.7233" +
            "33333333\" DocumentSize=\"791,448.723333333333\" FloatingSize=\"812,448.723333333333\"" +
            " Size=\"791,448.723333333333\">\r\n\t\t\t\t\t<Content xsi:type=\"TabbedMdiHost\">\r\n\t\t\t\t\t\t<Content" +
            " xsi:type=\"TabbedMdiContainer\" UniqueId=\"b0111ace-2d7a-42b4-8013-5cd697021771\" Au" +
            "toHideSize=\"791,448.723333333333\" DockedSize=\"791,448.723333333333\" DocumentSize=\"" +
            "791,448.723333333333\" FloatingSize=\"791,448.723333333333\" Size=\"791,448.723333333333" +
            "\" SelectedWindowUniqueId=\"9ab94374-ef6a-428b-83b7-0f1c795e51a6\" />\r\n\t\t\t\t\t</Content>\r" +
            "\n\t\t\t\t</UIElement>\r\n\t\t\t\t<UIElement xsi:type=\"ToolWindowContainer\" UniqueId=\"7e8a464" +
            "c-e598-4aef-aede-e4b569d6e9d8\" AutoHideSize=\"812,200\" DockedSize=\"791,200\" Document" +
            "Size=\"812,200\" FloatingSize=\"812,200\" Size=\"791,200\" SelectedWindowUniqueId=\"41d265" +
            "64-a945-4fd5-bd65-5355e4476c75\">\r\n\t\t\t\t\t<UIElement xsi:type=\"ToolWindowRef\" Uniqu" +
            "eId=\"41d26564-a945-4fd5-bd65-5355e4476c75\" Name=\"TelegramLogView\" />\r\n\t\t\t\t\t<UIElem" +
            "ent xsi:type=\"ToolWindowRef\" UniqueId=\"ac528bf6-80f5-4b67-9c13-8d3a77e740e0\" Name=\"Re" +
            "manView\" />\r\n\t\t\t\t</UIElement>\r\n\t\t\t</UIElement>\r\n\t\t\t<UIElement xsi:type=\"ToolWindowCo" +
            "ntainer\" UniqueId=\"c4be26fb-5cef-48c4-a453-f105b663c5a8\" AutoHideSize=\"200,200\" Dock" +
            "edSize=\"200,200\" DocumentSize=\"200,200\" FloatingSize=\"200,200\" Size=\"200,200\" Selec" +
            "tedWindowUniqueId=\"00000000-0000-0000-0000-000000000000\" />\r\n\t\t</UIElement>\r\n\t\t<UIElement " +
            "xsi:type=\"ToolWindowContainer\" UniqueId=\"f110a02f-f818-4088-a033-5fbc17a70098\" AutoHi" +
            "deSize=\"1016,200\" DockedSize=\"1016,200\" DocumentSize=\"1016,200\" FloatingSize=\"1016," +
            "200\" Size=\"1016,200\" SelectedWindowUniqueId=\"00000000-0000-0000-0000-000000000000\" />" +
            "\r\n\t</Content>\r\n\t<RaftingHosts />\r\n\t<ToolWindows>\r\n\t\t<ToolWindow UniqueId=\"f7ef23e9" +
            "-ef14-42e3-90ca-ce5ae7e92c7e\" AutoHideSize=\"200,448.723333333333\" DockedSize=\"220,44" +
            "8.723333333333\" DocumentSize=\"200,448.723333333333\" FloatingSize=\"200,448.723333333" +
            "333\" Size=\"220,448.723333333333\" IsOpen=\"true\" Name=\"NodeListView\" Title=\"Node Lis" +
            "t\" LastState=\"Docked\" State=\"Docked\" />\r\n\t\t<ToolWindow UniqueId=\"a32b5dca-3966-43b0" +
            "-ac07-db0438bc7dc1\" AutoHideSize=\"200,200\" DockedSize=\"220,200\" DocumentSize=\"200,20" +
            "0\" FloatingSize=\"200,200\" Size=\"220,200\" IsOpen=\"true\" Name=\"NodeInfoView\" Title=" +
            "\"Node Properties\" LastState=\"Docked\" State=\"Docked\" />\r\n\t\t<ToolWindow UniqueId=\"ac5" +
            "28bf6-80f5-4b67-9c13-8d3a77e740e0\" AutoHideSize=\"1016,200\" DockedSize=\"792,200\" Doc" +
            "umentSize=\"1016,200\" FloatingSize=\"1016,200\" Size=\"792,200\" IsOpen=\"true\" Name=\"Rem" +
            "anView\" Title=\"RemoteManagement Log\" LastState=\"Docked\" State=\"Docked\" />\r\n\t\t<ToolWin" +
            "dow UniqueId=\"41d26564-a945-4fd5-bd65-5355e4476c75\" AutoHideSize=\"1016,200\" DockedSiz" +
            "e=\"792,200\" DocumentSize=\"1016,200\" FloatingSize=\"1016,200\" Size=\"792,200\" IsOpen=\"t" +
            "rue\" Name=\"TelegramLogView\" Title=\"Telegram Log\" LastState=\"Docked\" State=\"Docked\" />" +
            "\r\n\t</ToolWindows>\r\n</DockSiteLayout>")]
        public string LayoutDefault {
            get {
                return ((string)(this["LayoutDefault"]));
            }
            set {
                this["LayoutDefault"] = value;
            }
        }
    }
}
