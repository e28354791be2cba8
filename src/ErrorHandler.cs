/*
 * Looks up coded error entries in an error table that is loaded once and cached, and warns with
 * the message of any entry it finds.
 */
using UnityEngine;
using Evrera;

public class MError
{
	public string code;
	public string msg;
}

public class ErrorHandler
{
	static CSVParser _csv = null;

	public static MError find(string sCode)
	{
		if (null == ErrorHandler._csv)
			ErrorHandler._csv = new CSVParser().readAndParse(FilePath.log + "error.csv", true);

		MError objError = ErrorHandler._csv.find<MError>(sCode);
		return objError;
	}

	public static bool Notify(string sCode)
	{
		MError objError = ErrorHandler.find(sCode);
		MonoConsole.highlight(objError);

		// True means no entry matched the code.
		if (null == objError)
			return true;

		MonoConsole.warnning(objError.msg);
		return false;
	}
}
