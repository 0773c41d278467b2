using UnityEngine;

/// <summary>ファイル操作の抽象クラス。</summary>
public abstract class FileOperatorBase {
    /// <summary>
    /// Cached operator returned by Instance; it stays null until Instance is first read.
    /// </summary>
    static FileOperatorBase _instance;

    public abstract void Save(string fileName, string json);
    public abstract string Load(string fileName);
    public abstract bool CheckFileExists(string fileName);
    public abstract void Delete(string fileName);

    public static FileOperatorBase Instance {
        get {
            if (_instance == null) {
                // The first read always creates a FileOperatorWin, and every later read returns
                // that same object.
                _instance = new FileOperatorWin();
            }
            return _instance;
        }
    }
}
