/*
 * Serves images, HTML, icons, settings and files embedded as manifest resources in the executing
 * assembly. Every lookup by file name goes through GetFileStream, which builds a dotted resource
 * name from a category prefix, a culture folder and the file name, falling back from the full UI
 * culture to its primary language and then to "Default". ExpandResources writes every resource
 * under the Resources prefix to disk and then grants the current user full control of the target
 * folder. CheckValid hashes every embedded resource except the two check files and compares the
 * result with the first line of Debug.txt or Release.txt.
 */
using System;
using System.IO;
using System.Reflection;
using System.Drawing;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Xml;

public class ICResources
{
	/// <summary>
	/// Prefixes that are joined with a culture folder and a file name, using dots, to form manifest
	/// resource names.
	/// </summary>
	private const string BasicPicPath = @"PicResources.Images";
	private const string BasicHTMLPath = @"PicResources.HTML";
	private const string BasicIconPath = @"PicResources.Icons";
	private const string BasicResourcePath = @"PicResources.Resources";

	/// <summary>
	/// 应用程序的主入口点。
	/// </summary>
	[STAThread]
	static void Main() 
	{
	}

	#region 获取显示图像

	/// <summary>
	/// 获取指定图像,按照先找当前CurrentUICulture的Name目录，然后找 CurrentUICulture的Name目录,如果没有则找DEFAULT目录
	/// </summary>
	/// <param name="ImageName">图像名,包括扩展名</param>
	public static Image GetImage(string ImageName)
	{
		Stream st = GetImageStream(ImageName);
		if(st==null)
		{
			return null;
		}
		// A null stream here means no resource was found for the current culture, its primary
		// language or Default.
		return Image.FromStream(st);
	}

	/// <summary>
	/// 得到Stream对象
	/// </summary>
	public static Stream GetImageStream(string ImageName)
	{
		return GetFileStream(ImageName, BasicPicPath);
	}
	#endregion

	#region 取得HTML
	public static Stream GetHTMLStream(string HTMLFileName)
	{
		return GetFileStream(HTMLFileName, BasicHTMLPath);
	}
    
	public static string GetHTMLCode(string HTMLFileName)
	{
		Stream st = GetFileStream(HTMLFileName, BasicHTMLPath);
		if(st == null)
		{
			return "";
		}
		// The whole resource is read in one call and decoded as UTF-8.
		byte[] bt = new byte[st.Length];
		st.Read(bt, 0, bt.Length);
		return System.Text.Encoding.UTF8.GetString(bt);
	}
	#endregion

	#region 取得Icon
	/// <summary>
	/// 取得指定大小的图标
	/// </summary>
	/// <param name="IconName">icon文件名</param>
	public static Icon GetIcon(string IconName, Size size)
	{
		Stream st = GetIconStream(IconName);
		if(st==null)
		{
			return null;
		}
		// The stream is disposed once the Icon has been built from it, so the caller gets only the
		// Icon.
		using (st)
		{
			return new Icon(st, size);
		}
	}

	/// <summary>
	/// 取得图标流
	/// </summary>
	public static Stream GetIconStream(string IconName)
	{
		return GetFileStream(IconName, BasicIconPath);
	}
	#endregion

	#region 获取资源流
	/// <summary>
	/// 得到资源流
	/// </summary>
	/// <param name="ResourceName">资源文件名</param>
	/// <param name="BasicPath">资源主目录</param>
	private static Stream GetFileStream(string ResourceName, string BasicPath)
	{
		try
		{
			Stream st = null;
			string Language = null;

			// Errors during the culture lookups are swallowed so that the Default fallback below
			// still runs.
			try
			{
				//按语言查找资源
				Language=Thread.CurrentThread.CurrentUICulture.Name;//当前UI语系

				// Example: with prefix PicResources.Images, culture zh-CN and file logo.png, this
				// tries PicResources.Images.zh-CN.logo.png, then PicResources.Images.zh.logo.png,
				// then PicResources.Images.Default.logo.png.
				st = GetResourceStream(BasicPath + "." + Language + "." + ResourceName);
				//不能找到对应的语言，则找该语言的主语言目录,例如没有zh-CN则找zh
				if (st == null && Language!=null) 
				{
					// For a culture name without a hyphen, the split returns the same name, so the
					// same resource is tried again.
					Language = Language.Split('-')[0]; //主语言
					st = GetResourceStream(BasicPath + "." + Language + "." + ResourceName);
				}
			}
			catch 
			{
			}

            //没有指定的语言文件，则查找默认语言即Default文件夹
            if (st==null)
            {
                Language="Default";
                st = GetResourceStream(BasicPath + "." + Language + "." + ResourceName);
            }
			return st;
		}
		catch
		{
			return null;
		}
	}

    /// <summary>
    /// 从程序集中得到指定名称的资源流
    /// </summary>
    private static Stream GetResourceStream(string resourceName)
    {
        // GetManifestResourceStream returns null when no resource has this exact, case-sensitive
        // name, which is what drives the fallbacks above.
        return Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
    }
	#endregion

	#region 从Resource解压出资源
	/// <summary>
	/// 从Assemble的Resource段解压出目录,该过程需要重置目录的访问权限
	/// </summary>
	/// <param name="BasicPath">解压的目录</param>
	public static bool ExpandResources(string BasicPath)
	{
		// A null or empty target directory is rejected before any file is written.
		if(BasicPath==null ||BasicPath=="")
		{
			return false;
		}

		try
		{
            Assembly asm = Assembly.GetExecutingAssembly();
            string[] ss = asm.GetManifestResourceNames();
            for(int i=0;i<ss.Length;i++)
            {
                // 必须是resources.路径下的资源
                if(ss[i].ToUpper().StartsWith(BasicResourcePath.ToUpper()))
                {
                    Stream st = asm.GetManifestResourceStream(ss[i]);
                    byte[] bt = new byte[st.Length];
                    st.Read(bt,0,bt.Length);

                    // Removes the prefix and the dot after it, leaving for example
                    // Sub.Dir.file.txt.
                    string FilePath=ss[i].Substring(BasicResourcePath.Length+1);//PicResources.Resources.前缀去除
                    int startindex=FilePath.LastIndexOf('.');
                    if(startindex!=-1)
                    {
                        // Every dot except the last becomes a backslash. For Sub.Dir.file.txt the
                        // last dot is at index 12, so Sub.Dir.fil becomes Sub\Dir\fil, and
                        // appending e.txt gives Sub\Dir\file.txt.
                        FilePath=FilePath.Substring(0, startindex-1).Replace(".","\\") + FilePath.Substring(startindex-1);//除最后一个.外均替换为\
                    }

                    // Everything before the last backslash is the subfolder, which is created
                    // before the file is written.
                    int lastindex=FilePath.LastIndexOf("\\");
                    if(lastindex!=-1)
                    {
                        string path=BasicPath+"\\"+FilePath.Substring(0,lastindex);
                        if(!Directory.Exists(path))
                        {
                            Directory.CreateDirectory(path);
                        }
                    }

                    // FileMode.Create overwrites any existing file with the same path.
                    using (st)
                    using (FileStream SaveFile=new FileStream(BasicPath + "\\" + FilePath, FileMode.Create))
                    {
                        SaveFile.Write(bt,0,bt.Length);
                    }
                }
            }
            // Permissions are set only after all files are written. Any exception on the way
            // returns false and leaves the files already written in place.
            setAccessRules(BasicPath);
			return true;
		}
		catch (System.Exception)
		{
			return false;
		}
	}

	/// <summary>
	/// 设置目录的读、写权限
	/// </summary>
	private static void setAccessRules(string dir)
	{
		try
		{
			DirectorySecurity ds = new DirectoryInfo(dir).GetAccessControl();
			
			// 获得对象的安全描述符中的DACL
			ds.GetAccessRules(true, true, typeof(NTAccount));
			// The current Windows user's SID is the one that receives the rule.
			SecurityIdentifier sid = WindowsIdentity.GetCurrent().User; // 对当前用户

			// The inheritance flags make the rule apply to the folder and to every subfolder and
			// file beneath it.
			FileSystemAccessRule allow = new FileSystemAccessRule(sid,
				FileSystemRights.FullControl, // 有完全的访问权
				InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, // 包括子Container和Object
				PropagationFlags.None, // 默认传播
				AccessControlType.Allow); // 允许访问
			// AddAccessRule merges the rule into the existing DACL, and SetAccessControl then
			// writes the result back to the folder.
			ds.AddAccessRule(allow);
			DirectoryInfo di = new DirectoryInfo(dir);
			di.SetAccessControl(ds);
		}
		catch
		{
		}
	}
	#endregion

    #region MD5加密有关

    /// <summary>
    /// 得到流的MD5 Hash字符串
    /// </summary>
    private static string GetMD5Hash(Stream StreamForHash,  bool ConvertToHex)
    {
        MD5 md5Hash=MD5.Create();
        byte[] PhraseBytes=md5Hash.ComputeHash(StreamForHash);

        if (ConvertToHex)
        {
            return ConvertByte2Hex(PhraseBytes);
        }
        else
        {
            // Without hex, the raw 16 hash bytes are decoded with the system's default encoding.
            return Encoding.Default.GetString(PhraseBytes);
        }
    }

    /// <summary>
    /// 得到Text的MD5 Hash字符串,使用UTF8编码
    /// </summary>
    private static string GetMD5Hash(string Text, bool ConvertToHex)
    {
        MD5 md5=MD5.Create();
        byte[] TextBytes=Encoding.UTF8.GetBytes(Text);
        byte[] PhraseBytes=md5.ComputeHash(TextBytes);

        if (ConvertToHex)
        {
            return ConvertByte2Hex(PhraseBytes);
        }
        else
        {
            return Encoding.Default.GetString(PhraseBytes);
        }
    }

    /// <summary>
    /// 字节逐个转为两位16进制
    /// </summary>
    private static string ConvertByte2Hex(byte[] PhraseBytes)
    {
        string result=null;
        for (int i=0; i<PhraseBytes.Length; i++)
        {
            // Convert.ToString with base 16 gives lowercase digits with no padding, so the byte
            // 0x0A comes out as "a" and is padded to "0a". An empty array returns null.
            string temp=Convert.ToString(PhraseBytes[i], 16);
            if (temp.Length==2)
            {
                result += temp;
            }
            else
            {
                result +=  @"0" + temp;//若有个位数，则用0补足
            }
        }
        return result;
    }

    /// <summary>
    /// 检查资源是否合法,如果不合法则返回false
    /// 
    /// 如果这里添加了资源文件,则也需要将相应合法的值加入Debug.txt和Release.txt
    /// </summary>
    public static bool CheckValid()
    {
        try
        {
            // 判断资源是否有效 如果无效则禁用程序
            string[] ss = Assembly.GetExecutingAssembly().GetManifestResourceNames();

            StringBuilder MD5 = new StringBuilder(); // 记录资源文件的MD5的Hash
            // Each resource's hex MD5 is appended in the order GetManifestResourceNames returns
            // them. The concatenated string is then hashed again, so both the content and the set
            // of resources affect the result.
            for (int i=0; i<ss.Length; i++)
            {
                // Any resource whose name ends in debug.txt or release.txt, in any case, is left
                // out of the hash.
                if (ss[i].ToLower().EndsWith("debug.txt") || ss[i].ToLower().EndsWith("release.txt") )
                {
                    continue; // 排除校验文件
                }
                Stream temp = GetResourceStream(ss[i]);
                MD5.Append(GetMD5Hash(temp, true));
            }
            
            string MD5_Result = GetMD5Hash(MD5.ToString(), true);
            // Only the first line of each check file is compared. If either file is missing, the
            // exception path returns false.
            StreamReader sr = new StreamReader(GetResourceStream("PicResources.Debug.txt"), Encoding.UTF8);
            string debugStr = sr.ReadLine();
            sr.Close();
            StreamReader sr1 = new StreamReader(GetResourceStream("PicResources.Release.txt"), Encoding.UTF8);
            string releaseStr = sr1.ReadLine();
            sr1.Close();
            if (MD5_Result != debugStr && MD5_Result != releaseStr)
            {
                return false;
            }
            return true;
        }
        catch (System.Exception)
        {
            return false;
        }
    }
    #endregion 

    public static string GetSkinSetting(string section, string name, string defaultValue)
    {
        XmlDocument doc = new XmlDocument();
        // Setting XmlResolver to null stops the document from resolving external DTDs or entities.
        doc.XmlResolver = null;
        doc.Load(GetResourceStream("PicResources.Info.Settings.xml"));

        // The section and name values are inserted into XPath expressions, so they must be valid
        // XPath steps. The value comes from the "value" attribute of the first matching child. A
        // missing section, child or attribute returns defaultValue.
        XmlNode node= doc.DocumentElement.SelectSingleNode("/SkinSettings/"+section);

        if (node == null)
        {
            return defaultValue;
        }

        XmlNode valueNode = node.SelectSingleNode(name);

        if (valueNode == null)
        {
            return defaultValue;
        }

        foreach (XmlAttribute xa in valueNode.Attributes)
        {
            if (xa.Name == "value")
            {
                return xa.Value;
            }
        }

        return defaultValue;
    }
}
