// Stand-in for the host platform: the subsystems a resource text belongs to.
namespace Kingdee.BOS.Resource
{
    public enum SubSystemType
    {
        APP, B, BASE, BD, BI, BOS, BOT, BusiAnalysis, CDS, CENTRALDISTRIBUTION, CLD, COMMON, CRM, CRMS, D, DC, DE, DIM, DINING, DIS, DM, EXPORT, FCK, FI, FIN, FM, FMB, FORM, FORMOBILE, FP, GL, GLS, GM, GRC, HLBI, HM, HR, HS, HTM, IN, INV, INVENTORY, INVT, JM, K, K3, KDGC, KDH, MF, MFG, MOB, MRP, NONE, PI, POS, PUR, REPORT, REPORTCENTER, REPORTFORM, RESTAURANT, S, SCM, SCMA, SCMC, SCMMULTI, SCP, SL, SM, SolMgr, ST, STK, STSYS, SYC, SYSREPORT, TALNOVEL, WEB, WEIGHT, K3Cloud, K3CLOUD, K3CloudERP
    }
}
