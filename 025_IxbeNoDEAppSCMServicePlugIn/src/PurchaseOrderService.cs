/*
 * Builds a purchase order as JSON from database queries and posts it to a configured remote
 * endpoint. PushToWeChat first asks PurchaseService.CanPush whether the current organization's
 * option allows pushing. It then fills the instance fields ProductId, posurl and erpurl;
 * GetPurchaseOrder reads two of them, so they must be set before it runs. GetPurchaseOrder merges
 * the supplier contact mobile, the order header and its entry lines from three separate
 * PurchaseService queries into one CloudOrder nested under a data key. The response is parsed into
 * RemoteObject, and any Code other than "10200" becomes an exception, as do missing-address and
 * parse failures.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Kingdee.BOS;
using Kingdee.BOS.App.Data;
using Kingdee.BOS.Core.DynamicForm.PlugIn;
using Kingdee.BOS.Core.DynamicForm.PlugIn.Args;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.VerificationHelper;
using IxbeNo.Core.SCM;
using IxbeNo.DE.Common;
using IxbeNo.DE.Core.O2O;
using IxbeNo.SCM.App.Core;
using Newtonsoft.Json;

namespace IxbeNo.DE.App.SCM.ServicePlugIn
{
    /// <summary>
    /// 采购订单service
    /// </summary>
    public class PurchaseOrderService
    {
        /// <summary>
        /// Static, so one PurchaseService is shared by every PurchaseOrderService instance; the
        /// shown PurchaseService has no fields, so this sharing carries no per-call state.
        /// </summary>
        private static PurchaseService purchaseService = new PurchaseService();
        /// <summary>
        /// These fields hold per-push state. PushToWeChat writes ProductId, posurl and erpurl
        /// before it calls GetPurchaseOrder, which reads ProductId and erpurl. returnJson keeps the
        /// raw response so the JSON error message can quote it. Two concurrent pushes on one
        /// instance would overwrite each other's values.
        /// </summary>
        string ProductId = "";
        string erpurl = "";
        string posurl = "";
        string returnJson = "";


        /// <summary>
        /// 推送至微信
        /// </summary>
        /// <param name="fid"></param>
        /// <param name="ctx"></param>
        public void PushToWeChat(Context ctx, int fid)
        {
            // When CanPush returns false the method does nothing and returns. When the option row
            // is missing or blank, CanPush throws instead, so the push stops before any query or
            // HTTP call.
            if (purchaseService.CanPush(ctx))
            {
                // Must run before GetPurchaseOrder, which copies this.ProductId into the order's
                // RestauProductNo; an empty string is used when no registered product instance is
                // found.
                ProductId = GetERPProductId(ctx);

                //调用微订系统接口地址
                posurl = purchaseService.GetPostUrl(ctx);

                System.Configuration.ExeConfigurationFileMap map =
                    new System.Configuration.ExeConfigurationFileMap();
                // Reset to empty on every push. GetPurchaseOrder passes it to
                // GetPurchaseOrderBill, which stores it as the header's ERPurl, so the posted
                // order carries an empty ERPurl.
                erpurl = "";

                //处理所有的请求对象
                var req = GetPurchaseOrder(ctx, fid);

                //请明确所要访问的请求资源是否有有效证书   
                System.Net.ServicePointManager.ServerCertificateValidationCallback =
                        new System.Net.Security.RemoteCertificateValidationCallback(
                        delegate (
                        object sender,
                        X509Certificate certificate,
                        X509Chain chain,
                        System.Net.Security.SslPolicyErrors sslPolicyErrors)
                        {
                            // The callback accepts a server certificate only when there are no SSL
                            // policy errors. Because it is assigned to the static
                            // ServicePointManager, it replaces any earlier callback for every
                            // later request in the process, not just this post.
                            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
                        }
                );

                // The order JSON was already built above, so the three database queries run even
                // when the address check below fails.
                try
                {
                    if (string.IsNullOrEmpty(posurl))
                    {
                        // A missing address is raised as NullReferenceException so that the first
                        // catch below rethrows it with this message unchanged.
                        throw new NullReferenceException("未配置供应商协同地址，请到【金蝶食神云配置】中设置！");
                    }

                    returnJson = IxbeNo.DE.Core.O2O.HttpHelper.PostGetString(
                        posurl,
                        req,
                        "application/json",
                        300 * 1000); // 超时设置5分钟
                    // An empty response body deserializes to null, so the Code access below then
                    // throws NullReferenceException, which the first catch rethrows with the
                    // runtime's generic message. A body that is not valid JSON raises
                    // JsonReaderException instead.
                    RemoteObject remoteObject = JsonConvert.DeserializeObject<RemoteObject>(returnJson);
                    // The code is compared as an exact string: only "10200" lets the push finish.
                    // Any other value, including null when the field is absent, aborts with the
                    // returned Msg appended.
                    if (remoteObject.Code != "10200")//返回码不正确，终止
                    {
                        throw new Exception("推送失败！\n请求推送服务异常！" + "\n" + remoteObject.Msg);
                    }
                }
                catch (NullReferenceException nex)
                {
                    // Creating a new exception keeps only the message, so the original stack trace
                    // is not carried along.
                    throw new NullReferenceException(nex.Message);
                }
                catch (JsonReaderException exJr)
                {
                    // Appends the raw response text so that a reply which is not JSON can be seen
                    // in the error.
                    throw new JsonSerializationException("推送失败！\n" + "无法请求推送服务！" + exJr.Message + "\nreturn json: " + returnJson);
                }
                catch (Exception ex)
                {
                    // Covers the rejected-code exception above and any failure from the HTTP
                    // helper. Only the message survives: the new exception is a plain Exception
                    // with no inner exception.
                    throw new Exception(ex.Message);
                }
            }
        }


        /// <summary>
        /// 获取erp唯一标识
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public string GetERPProductId(Context ctx)
        {
            ProductModelContainer container = ProductModelContainerFactory.TryGetCurrent(ctx);
            container.SyncKDProduct(ctx);

            //出错那就是没有
            if (container.KDProduct.RegUsers != null &&container.KDProduct.RegUsers.Count>0
                && !string.IsNullOrEmpty(container.KDProduct.RegUsers[0].ProductInstanceID))
            {
                // Only the first registered user is considered, so if RegUsers[0] has an empty
                // ProductInstanceID the result is "" even when a later entry has one.
                return container.KDProduct.RegUsers[0].ProductInstanceID;
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// 采购实体转json
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="FId"></param>
        /// <returns></returns>
        protected string GetPurchaseOrder(Context ctx, int FId)
        {
            // Three separate queries are keyed by the same bill id. If the id matches no rows, the
            // header and detail results are an unfilled object and an empty list rather than an
            // error.
            CloudOrder cloudOrder = purchaseService.GetBaseinfo(ctx, FId);
            t_scm_purchaseorder purchaseOrder = purchaseService.GetPurchaseOrderBill(ctx, FId, erpurl);
            List<t_scm_purchaseorderdetail> purchaseOrderDetails = purchaseService.GetPurchaseOrderBillDetail(ctx, FId);

            // Only ProviderContactNum is taken from the base-info object; a fresh CloudOrder
            // receives the header and the lines.
            CloudOrder req = new CloudOrder();
            req.ProviderContactNum = cloudOrder.ProviderContactNum;
            req.order = purchaseOrder;
            // Overwrites the empty RestauProductNo that the header query selects with the product
            // instance id set earlier in PushToWeChat.
            req.order.RestauProductNo = this.ProductId;
            req.orderDetails = purchaseOrderDetails;
            // Wrapping in an anonymous object nests the whole order under a top-level data
            // property, e.g. {"data":{...}}.
            return JsonConvert.SerializeObject(new { data = req });
        }
    }

    /// <summary>
    /// 调用微订返回值
    /// </summary>
    public class RemoteObject
    {
        /// <summary>
        /// 返回码
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// 返回消息
        /// </summary>
        public string Msg { get; set; }
        /// <summary>
        /// 时间
        /// </summary>
        public string ServerTime { get; set; }
    }

    /// <summary>
    /// 采购单方法类
    /// 1.获取基础信息 
    /// 2.获取采购单头表信息
    /// 3.获取采购单明细信息
    /// 4.判断是否可以调用微订接口订货
    /// 5.获取发送微订地址
    /// </summary>
    public class PurchaseService
    {
        /// <summary>
        /// 获取基础信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="PkID"></param>
        /// <returns></returns>
        public CloudOrder GetBaseinfo(Context ctx, int PkID)
        {
            StringBuilder sql = new StringBuilder();
            // The contact is matched on both the order's supplier and the provider contact chosen
            // on the order, so the mobile comes from that contact.
            sql.AppendLine(@"select TBS.Fmobile ProviderContactNum from t_PUR_POOrder tpp 
                            INNER JOIN t_BD_SupplierContact TBS ON TBS.FSUPPLIERID = tpp.FSUPPLIERID and tpp.FPROVIDERCONTACTID = tbs.FCONTACTID");
            sql.AppendLine($@" 	where tpp.fid = {PkID}");
            CloudOrder cloudOrder = new CloudOrder();
            DynamicObjectCollection contactRows = DBUtils.ExecuteDynamicObject(ctx, sql.ToString());
            foreach (DynamicObject contactRow in contactRows)
            {
                // With several rows the last one wins. With no row, ProviderContactNum keeps
                // whatever a new CloudOrder starts with. A null mobile becomes an empty string.
                cloudOrder.ProviderContactNum = contactRow["ProviderContactNum"] == null ? "" : contactRow["ProviderContactNum"].ToString();
            }
            return cloudOrder;
        }


        /// <summary>
        /// 获取采购单头表信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="PkID"></param>
        /// <param name="erpurl"></param>
        /// <returns></returns>
        public t_scm_purchaseorder GetPurchaseOrderBill(Context ctx, int PkID, string erpurl)
        {
            StringBuilder sql = new StringBuilder();
            // DeliveryDate is the earliest FDELIVERYDATE among the order's delivery rows, found by
            // the correlated subquery. Organization and employee names use the log locale LCID, so
            // a missing translation leaves those columns null. The supplier contact join has no
            // contact filter, so a supplier with several contacts returns one row per contact.
            sql.AppendLine($@"select tpp.fid ERPOrderID,
                            '' as RestauProductNo,
                            tpp.FSUPPLIERID SupplierMchID,
                            tpp.Fbillno FBillNo,
                            TSL.fname ProviderName,
                            tpp.fdate OrderDate,
                            (select min(FDELIVERYDATE) from t_PUR_POOrderEntry_d where fid=tpp.FID group by FID) DeliveryDate,
                            vbl.fname RestauContact,
                            thel.FNAME as PurchaseContact,
                            the.FMOBILE as PurchasePhoneno,
                            ORGL.FADDRESS ShopAddr,
                            tpp.FDOCUMENTSTATUS OrderStatus
                            from t_PUR_POOrder tpp 
                            INNER JOIN T_BD_SUPPLIER TS ON TS.FSUPPLIERID = tpp.FSUPPLIERID 
                            INNER JOIN T_BD_SUPPLIER_L TSL  ON TS.fsupplierid=TSL.fsupplierid
                            INNER JOIN t_BD_SupplierContact TBS ON TBS.FSUPPLIERID = tpp.FSUPPLIERID 
                            LEFT JOIN T_ORG_Organizations ORG ON ORG.FORGID = tpp.FPURCHASEORGID
                            LEFT JOIN T_ORG_ORGANIZATIONS_L orgl ON orgl.FORGID =tpp.FPURCHASEORGID and orgl.FLocaleID={ctx.LogLocale.LCID} 
                            LEFT JOIN V_BD_BUYER vb on vb.fid=tpp.FPURCHASERID
                            left join V_BD_BUYER_l vbl on vb.fid=vbl.fid
                            left join T_HR_EMPINFO the on vb.FNUMBER = the.FNUMBER
                            left join T_HR_EMPINFO_L thel on the.FID = thel.FID and thel.FLOCALEID={ctx.LogLocale.LCID}");
            sql.AppendLine($@" 	where tpp.fid = {PkID}");

            t_scm_purchaseorder purchaseOrder = new t_scm_purchaseorder();
            DynamicObjectCollection orderRows = DBUtils.ExecuteDynamicObject(ctx, sql.ToString());

            // Each row overwrites the same fields, so with several rows the last one's values
            // remain. With no rows the new, unfilled object is returned.
            foreach (DynamicObject orderRow in orderRows)
            {
                // The order id and supplier id come from inner-joined tables and are parsed with
                // long.Parse, so a value that is not numeric throws.
                purchaseOrder.ERPOrderID = long.Parse(orderRow["ERPOrderID"].ToString());
                purchaseOrder.RestauProductNo = orderRow["RestauProductNo"] == null ? "" : orderRow["RestauProductNo"].ToString();
                purchaseOrder.SupplierMchID = long.Parse(orderRow["SupplierMchID"].ToString());
                purchaseOrder.FBillNo = orderRow["FBillNo"] == null ? "" : orderRow["FBillNo"].ToString();
                purchaseOrder.ProviderName = orderRow["ProviderName"] == null ? "" : orderRow["ProviderName"].ToString();
                // Dates are turned into text with ToString, so their format depends on the value's
                // runtime type and the current culture.
                purchaseOrder.OrderDate = orderRow["OrderDate"] == null ? "" : orderRow["OrderDate"].ToString();
                purchaseOrder.DeliveryDate = orderRow["DeliveryDate"] == null ? "" : orderRow["DeliveryDate"].ToString();
                purchaseOrder.RestauContact = orderRow["RestauContact"] == null ? "" : orderRow["RestauContact"].ToString();
                purchaseOrder.PurchaseContact = orderRow["PurchaseContact"] == null ? "" : orderRow["PurchaseContact"].ToString();
                purchaseOrder.PurchasePhoneno = orderRow["PurchasePhoneno"] == null ? "" : orderRow["PurchasePhoneno"].ToString();
                purchaseOrder.ShopAddr = orderRow["ShopAddr"] == null ? "" : orderRow["ShopAddr"].ToString();
                purchaseOrder.OrderStatus = orderRow["OrderStatus"] == null ? "" : orderRow["OrderStatus"].ToString();
                purchaseOrder.ERPurl = erpurl;
            }
            return purchaseOrder;
        }



        /// <summary>
        /// 获取采购单明细信息
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="PkID"></param>
        /// <returns></returns>
        public List<t_scm_purchaseorderdetail> GetPurchaseOrderBillDetail(Context ctx, int PkID)
        {
            StringBuilder sql = new StringBuilder();
            // Each entry row yields one line. Price is the tax-inclusive FTAXPRICE and amount is
            // FALLAMOUNT from the finance entry table. Material and unit names use the user locale
            // LCID, unlike the header query, which uses the log locale. The left joins leave
            // missing names null.
            sql.AppendLine($@"             select tppe.fentryid ERPOrderDetailID, tppe.fid PurOrderID,tppe.fMaterialID MaterialID,tbml.fname MaterialName,tbml.FSPECIFICATION FMode,tul.fname UnitName,tppef.FTAXPRICE Price,
                            tppe.FQty Qty,tppef.FALLAMOUNT Amt
                            from t_PUR_POOrderEntry tppe
                            left join t_PUR_POOrderEntry_F tppef on tppe.fid=tppef.fid and tppe.fentryid=tppef.fentryid
                            left join T_BD_MATERIAL tbm on tppe.fMaterialID=tbm.fMaterialID
                            left join T_BD_MATERIAL_L tbml on tppe.fMaterialID=tbml.fMaterialID and tbml.FLOCALEID = {ctx.UserLocale.LCID}
                            left join T_BD_UNIT_L tul on tppe.FUNITID=tul.FUNITID and tul.FLOCALEID = " + ctx.UserLocale.LCID);
            sql.AppendLine($@" 	where tppe.fid = {PkID}");

            List<t_scm_purchaseorderdetail> purchaseOrderDetails = new List<t_scm_purchaseorderdetail>();
            DynamicObjectCollection detailRows = DBUtils.ExecuteDynamicObject(ctx, sql.ToString());
            foreach (DynamicObject detailRow in detailRows)
            {
                t_scm_purchaseorderdetail b = new t_scm_purchaseorderdetail();
                // The three ids are parsed with long.Parse, while the name fields below turn null
                // into empty strings.
                b.ERPOrderDetailID = long.Parse(detailRow["ERPOrderDetailID"].ToString());
                b.PurOrderID = long.Parse(detailRow["PurOrderID"].ToString());
                b.MaterialID = long.Parse(detailRow["MaterialID"].ToString());
                b.MaterialName = detailRow["MaterialName"] == null ? "" : detailRow["MaterialName"].ToString();
                b.FMode = detailRow["FMode"] == null ? "" : detailRow["FMode"].ToString();
                b.UnitName = detailRow["UnitName"] == null ? "" : detailRow["UnitName"].ToString();
                // Convert.ToDecimal turns a null reference into 0, so a line with no price row
                // gets zero values rather than failing.
                b.Price = Convert.ToDecimal(detailRow["Price"]);
                b.Qty = Convert.ToDecimal(detailRow["Qty"]);
                b.Amt = Convert.ToDecimal(detailRow["Amt"]);

                purchaseOrderDetails.Add(b);
            }
            return purchaseOrderDetails;
        }



        /// <summary>
        /// 判断是否可以调用微订接口订货
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public bool CanPush(Context ctx)
        {
            // The option row must belong to the current organization and have number OptPurPush,
            // FDOCUMENTSTATUS 'C' and FFORBIDSTATUS 'A'. Whether no row matches or its value is
            // blank, execution reaches the throw below.
            string sql = $"SELECT STRVALUE FROM SYS_OPTION WHERE FNUMBER = 'OptPurPush' AND FDOCUMENTSTATUS = 'C' AND FFORBIDSTATUS = 'A' AND FUSEORGID = '{ctx.CurrentOrganizationInfo.ID}'";
            var iscopy = DBUtils.ExecuteScalar<string>(ctx, sql, "");
            if (string.IsNullOrWhiteSpace(iscopy))
            {
                throw new Exception(string.Format("组织【{0}】的选项配置未审核或被禁用，无法推送！", ctx.CurrentOrganizationInfo.Name));
            }
            // Only the exact text "1" enables pushing. Any other non-blank value, e.g. "0",
            // returns false and PushToWeChat returns without doing anything.
            return iscopy == "1";
        }


        /// <summary>
        /// 发送微订地址
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        public string GetPostUrl(Context ctx)
        {
            // The base address comes from the FPlatformUrl development parameter. An empty result
            // here makes PushToWeChat throw its missing-address exception.
            string baseUrl = DECommon.GetDevelopParameter(ctx, "FPlatformUrl");
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                return string.Empty;
            }
            // Adds a slash only when it is missing: a base of abc becomes
            // abc/bossreport/cooperate/weixin/cloudorder/save, and abc/ gets no second slash.
            if (!baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }
            return baseUrl + "bossreport/cooperate/weixin/cloudorder/save";
        }
    }
}
