/*
 * Shows an image in a dialog from a custom open parameter, which is either a URL to fetch or a
 * value passed straight through. PreOpenForm stores the FImage and DataType parameters in fields
 * and defaults DataType to 0. OnLoad then calls setpicture, which reads those fields. With
 * DataType 0 the image is downloaded over HTTP and its bytes are written into the FImage field;
 * any other value writes the parameter into FImage unchanged.
 */
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace IxbeNo.DE.Dining.Business.PlugIn
{
    /// <summary>
    /// 法类:图片显示框插件
    /// </summary>
    [Description("图片显示框插件")]
    public class PictureShowDialog : AbstractDynamicFormPlugIn
    {
        /// <summary>
        /// The raw FImage open parameter: a URL string when DataType is 0, otherwise the value
        /// handed directly to the model.
        /// </summary>
        private object Image;

        /// <summary>
        /// 数据类型 0 标识URL  1标识 图片二进制信息
        /// </summary>
        private int DataType;

        /// <summary>
        /// 界面加载事件
        /// </summary>
        /// <remarks>
        ///  注:因插件加在时间点触发动作是【在数据未被加在到界面表单之前】,此时插件需要对界面模型（this.Model）所要进行的修改全部写在OnLoad事件里.
        /// </remarks>
        public override void OnLoad(EventArgs e)
        {
            //插件被UI服务调用，该事件中的代码需要按控件不存在的情况编写容错代码
            base.OnLoad(e);
            // Runs after PreOpenForm has stored the parameters, so setpicture sees the final Image
            // and DataType.
            setpicture();
        }

        /// <summary>
        /// 加载前事件
        /// </summary>
        public override void PreOpenForm(PreOpenFormEventArgs e)
        {
            base.PreOpenForm(e);
            var para = e.OpenParameter.GetCustomParameters();
            if (para.ContainsKey("FImage"))
            {
                Image = para["FImage"];
            }
            if (para.ContainsKey("DataType"))
            {
                // The value is parsed through ToString, so it may arrive as a number or as a
                // numeric string; a non-numeric value makes Convert throw.
                DataType = Convert.ToInt32(para["DataType"].ToString());
            }
            else
            {
                DataType = 0;
            }
        }

        /// <summary>
        /// 设置图片
        /// </summary>
        public void setpicture()
        {
            if (DataType == 0)
            {
                HttpWebRequest request = null;
                // Image.ToString() is used as the request URL.
                request = (HttpWebRequest)WebRequest.Create(Image.ToString());
                request.Method = "Get";
                var response = request.GetResponse();
                using (var stream = response.GetResponseStream())
                {
                    var ms = new MemoryStream();
                    byte[] buffer = new byte[1024];
                    int bytesRead = 0;
                    // Copies the response in 1024-byte chunks until Read returns 0 at the end of
                    // the stream.
                    while ((bytesRead = stream.Read(buffer, 0, 1024)) > 0)
                    {
                        ms.Write(buffer, 0, bytesRead);
                    }
                    byte[] imagebyte = ms.ToArray();
                    // The field receives the complete downloaded bytes in one call.
                    this.Model.SetValue("FImage", imagebyte);
                }
            }
            else
            {
                Model.SetValue("FImage", Image);
            }
        }
    }
}
