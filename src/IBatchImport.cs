namespace BaseModule
{
	/// <summary>
	/// 批量导入生成预览信息。
	/// <para>所有需要批量生成预览信息的类必须实现此接口。</para>
	/// </summary>
	public interface IBatchImport
	{
		/// <summary>
		/// 获取根据模板和手动参数生成的批量构件信息。
		/// </summary>
		string getbatchresult();
	}
}
