/*
 * While the web form is built, this configures two controls. FCustomControl becomes an extended
 * custom control loaded from a WPF client assembly, with the assembly's names, source path and an
 * MD5 of the DLL. FREADID gets a fixed text.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Util;

namespace IxbeNo.DE.CRM.Business.PlugIn
{
    public class CardCreateForm : AbstractDynamicWebFormBuilderPlugIn
    {
        public override void CreateControl(CreateControlEventArgs e)
        {
            if (StringUtils.EqualsIgnoreCase(e.ControlAppearance.Key, "FCustomControl"))
            {
                e.Control["Assembly"] = "IxbeNo.DE.CRM.CustomControl.PlugIn";
                e.Control["ClassName"] = "SmartCardReader";
                e.Control["NameSpace"] = "IxbeNo.DE.CRM.CustomControl.PlugIn";
                e.Control["DeployPath"] = "";
                e.Control["IsExtended"] = true;
                string path = @"\ClientBin\CustomControl\WPF\IxbeNo.DE.CRM.CustomControl.PlugIn.dll";
                e.Control["SourcePath"] = path;
                string md5String = "";
                try
                {
                    // The MD5 is taken from the file at the plug-in assembly's CodeBase combined
                    // with the client path. Any failure, such as a missing file or an unusable
                    // path, is caught and leaves the MD5 empty.
                    md5String = System.IO.File.ReadAllBytes(System.IO.Path.Combine(base.GetType().Assembly.CodeBase, path)).ToMD5String();
                }
                catch
                {
                    md5String = "";
                }
                e.Control["MD5String"] = md5String;
                // The xtype tells the client that this is a custom-control definition.
                e.Control["xtype"] = "kdcustomcontroldef";
            }
            if (StringUtils.EqualsIgnoreCase(e.ControlAppearance.Key, "FREADID"))
            {
                e.Control["text"] = "Text";
            }
            base.CreateControl(e);
        }
 
    }
}
