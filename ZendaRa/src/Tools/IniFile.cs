using System.Text;
using System.Runtime.InteropServices;

namespace ZendaRa.Tools
{
	class IniFile
	{
		public string path; //Мой ini файлик

		[DllImport("kernel32")]
		static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

		//С этой функцией мы обращаемся к винапи для получения данных из ini.
		[DllImport("kernel32")]
		static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

		public IniFile(string INIPath)
		{
			path = INIPath;
		}

		/// <summary>
		/// Записать данные в ini.
		/// </summary>
		/// <param name="Section">Секция, где будет записан ключ</param>
		/// <param name="Key">Имя устанавливаемого ключа</param>
		/// <param name="Value">Значение по ключу</param>
		public void IniWriteValue(string Section, string Key, string Value)
		{
			WritePrivateProfileString(Section, Key, Value, this.path);
		}

		/// <summary>
		/// Возвращает значение по ключу из заданной секции.
		/// </summary>
		/// <param name="Section">Секция с запрашиваемым ключом</param>
		/// <param name="Key">Имя запрашиваемого ключа</param>
		/// <returns>Значение записанное по ключу</returns>
		public string IniReadValue(string Section, string Key)
		{
			System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
			GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
			return temp.ToString();
		}


	}
}
