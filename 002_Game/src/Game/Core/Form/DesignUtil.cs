/*
 * Collects design table declarations by reflection. Every type in the assembly that defines
 * GameDesignTableAttribute is searched for public static fields carrying that attribute. Each such
 * field's value is read as a file name, and the attribute's TableType is recorded against it.
 */
using System.Collections.Generic;
using Game.Core.Common;

namespace Game.Core.Form
{
using FieldAttributeInfo = Game.Core.Util.FieldAttributeInfo;
using ReflectionUtil = Game.Core.Util.ReflectionUtil;
using LogUtil = TitanUtil.Log;

public static class DesignUtil
{
	#region Public Function
	public static Dictionary<string, System.Type> ScanGameDesignTableAttributes()
	{
		var dic = new Dictionary<string, System.Type>();
		var types = typeof(GameDesignTableAttribute).Assembly.GetTypes();
		foreach (var type in types)
		{
			const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.FlattenHierarchy;
			FieldAttributeInfo[] infos = ReflectionUtil.GetFieldAttributes<GameDesignTableAttribute>(type, flags);
			foreach (FieldAttributeInfo info in infos)
			{
				string fileName = (string)info.Field.GetValue(null);
				GameDesignTableAttribute attribute = (GameDesignTableAttribute)info.Attr;
				// A file name declared twice keeps its first type and logs a warning.
				if (dic.ContainsKey(fileName))
				{
					LogUtil.Warn("Duplicated design table name '{0}' detected", fileName);
					continue;
				}
				dic[fileName] = attribute.TableType;
			}
		}
		return dic;
	}
	#endregion
}
}
