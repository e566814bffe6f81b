/*
 * Describes one segment of a route between a start and an end distance, with its discipline type,
 * name, template name and a marker string. Segments sort by start distance, and their distances
 * can be formatted as station strings for a given road. Generic XML helpers turn an object into an
 * XML string and back. Deserialization failures give the type's default value.
 */
using System;
using System.Xml.Serialization;
using Bentley.CifNET.GeometryModel;
using static milavan.BIMDesign.Core.EBDEnum;
using KSJ.SDK.CivilSystem.Factory;
using System.IO;

namespace milavan.BIMDesign.Core
{
	//全部用公里表，不用站号;
	public class DivisionData : IComparable
	{
		public const string indexdata1 = "RouteDivisionAndSet1";
		public const string indexdata2 = "RouteDivisionAndSet2";
		//起始里程
		public double StartDis;
		//终止里程;
		public double EndDis;
		
		//专业类型
		public CivilTypes Civiltype;
		//编码
		public string Name;
		//模板
		public string TemplateName;
		//跨境标大识;
		public string KuaJingBiaoDaShi;
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances when
		/// deserializing.
		/// </summary>
		public DivisionData() { }
		public DivisionData(double sDis, double Edis)
		{
			StartDis = sDis;
			EndDis = Edis;
		}

		public string GetStartS(LinearEntity2dInPlan road)
		{
			return CivilFormatFactory.Instance.FormattedStationByDistance(StartDis, road);
		}

		public string GetEndS(LinearEntity2dInPlan road)
		{
			return CivilFormatFactory.Instance.FormattedStationByDistance(EndDis, road);
		}

		#region IComparable Members

		/// <summary>
		/// Orders by StartDis only, so two segments with the same start compare equal whatever
		/// their ends. As an explicit interface member, this is reached through IComparable, as
		/// List.Sort does.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			DivisionData dd = obj as DivisionData;
			return this.StartDis.CompareTo(dd.StartDis);
		}

		#endregion

		#region xml序列化

		/// <summary>
		/// Object转换成Xml字符串
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="obj"></param>
		/// <returns></returns>
		public static string Serializer<T>(Object obj)
		{
            string result = "";
            using (MemoryStream stream = new MemoryStream())
            {
                XmlSerializer xml = new XmlSerializer(typeof(T));
                // A DataTable without a TableName gets "table" first, because XmlSerializer
                // refuses to write an unnamed DataTable.
                if (typeof(T) == typeof(System.Data.DataTable))
                {
                    if ((obj as System.Data.DataTable).TableName == null || (obj as System.Data.DataTable).TableName == string.Empty)
                    {
                        (obj as System.Data.DataTable).TableName = "table";
                    }
                }
                xml.Serialize(stream, obj);
                // The stream is rewound so the reader starts at the beginning of the XML just
                // written.
                stream.Position = 0;
                using (System.IO.StreamReader sr = new StreamReader(stream))
                {
                    result = sr.ReadToEnd();
                }
            }
            return result;
		}

        /// <summary>
        /// 反序列化
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static T Deserialize<T>(string xml)
        {
            // Null or empty input and any parsing error both return default(T), which is null for
            // reference types.
            T t = default(T);
            if (!string.IsNullOrEmpty(xml))
            {
                using (StringReader sr = new StringReader(xml))
                {
                    try
                    {
                        XmlSerializer xmldes = new XmlSerializer(typeof(T));
                        t = (T)xmldes.Deserialize(sr);
                    }
                    catch (Exception)
                    {
                    }
                    return t;
                }
            }
            return t;
        }
		#endregion
	}
}
