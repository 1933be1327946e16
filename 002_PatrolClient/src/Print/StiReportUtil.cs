/*
 * Shows a list of row objects in a Stimulsoft report. The template is loaded from the report
 * resource folder next to the executable, and the list is turned into a one-table DataSet built by
 * reflection. The report then opens in the WPF viewer or the WPF designer.
 */
using Stimulsoft.Report;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace PatrolClient.Print
{
    class StiReportUtil
    {
        public static void ShowSimpleListReport<T>(string mrtFileName, List<T> list, string reportName, string reportDesc = null, bool design = false)
        {
            StiReport report = new StiReport();
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The path is the executable's directory, then _Resources\Report, then the template
            // file name.
            string mrtFilePath = assembly.Location.Remove(assembly.Location.LastIndexOf("\\")) + $"\\_Resources\\Report\\" + mrtFileName;
            report.Load(mrtFilePath);
            // The template is loaded before the empty check. An empty list shows a message and
            // opens no report.
            if (list.Count == 0)
            {
                MessageBox.Show("没有可打印的数据!");
                return;
            }
            report.RegData(ConvertToDataSet(list));
            // A null name falls back to the default title, and the same value is used as the
            // alias.
            report.ReportName = report.ReportAlias = reportName ?? "巡检系统打印";
            report.ReportDescription = reportDesc ?? "";
            if (design)
            {
                report.DesignWithWpf();
            }
            else
            {
                report.ShowWithWpf();
            }
        }

        #region 列表转DataSet

        /// <summary>
        /// 将泛型集合类转换成DataSet
        /// </summary>
        /// <typeparam name="T">集合项类型</typeparam>
        /// <param name="list">集合</param>
        /// <returns></returns>
        private static DataSet ConvertToDataSet<T>(List<T> list)
        {
            // Returns null for a null or empty list; ShowSimpleListReport never reaches here with
            // an empty list.
            if (list == null || list.Count <= 0)
            {
                return null;
            }

            DataSet ds = new DataSet();
            // The table is named after T, for example PlanReportModel, so the template's data
            // source has to use that name.
            DataTable dt = new DataTable(typeof(T).Name);
            DataColumn dc;
            DataRow dr;
            PropertyInfo[] properties = typeof(T).GetProperties(BindingFlags.Instance | BindingFlags.Public);

            foreach (T t in list)
            {
                // Null items are skipped, so the row count can be smaller than list.Count.
                if (t == null)
                {
                    continue;
                }

                dr = dt.NewRow();
                for (int j = 0, length = properties.Length; j < length; j++)
                {
                    PropertyInfo pi = properties[j];
                    string name = pi.Name;

                    // Nullable properties get no column because DataColumn does not accept
                    // Nullable<T> types, so a DateTime? property is left out of the report.
                    if (pi.PropertyType.Name == "Nullable`1")
                        continue;

                    // Columns are created the first time a non-null item is seen, in the order
                    // reflection returns the properties.
                    if (dt.Columns[name] == null)
                    {
                        dc = new DataColumn(name, pi.PropertyType);
                        dt.Columns.Add(dc);
                    }

                    dr[name] = pi.GetValue(t, null);
                }

                dt.Rows.Add(dr);
            }
            ds.Tables.Add(dt);
            return ds;
        }
        #endregion


    }
}
