/*
 * Provides static file helpers for reading files as text or bytes, writing text, and merging XML
 * files under one ItemInfos root. It can also move an existing file aside to a numbered name,
 * create folders, compare a version with an XML file's ver attribute, and sanitize file names. The
 * version checks use ReadFileContent and WriteFileContent, and seed a missing local file from a
 * Unity Resources TextAsset before parsing it.
 */
using UnityEngine;
using System;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;

namespace GARRONIX {
    /// <summary>
    /// class FileHelper
    /// description: File IO 관련 작업을 수행
    /// </summary>
    public class FileHelper {

        /// <summary>
        /// 파일 하나를 읽어서 결과 값을 반환함
        /// </summary>
        /// <param name="_filePath"></param>
        /// <returns></returns>
        public static String ReadFileContent(String _filePath) {
            // The reader is created outside the try, so failing to open the file throws to the
            // caller; only read errors return null.
            StreamReader sr = new StreamReader(_filePath);

            String line;
            String returnValue = string.Empty;

            try {
                while ((line = sr.ReadLine()) != null) {
                    // Every line gets "\n" appended, so line endings are normalized and a trailing
                    // newline is always added: "a\r\nb" becomes "a\nb\n", and an empty file gives
                    // string.Empty.
                    returnValue = returnValue + line + "\n";
                }

                sr.Close();
            } catch (Exception) {
                sr.Close();
                return null;
            }

            return returnValue;
        }

        /// <summary>
        /// bytes 단위의 파일 데이터 읽
        /// </summary>
        /// <param name="_filePath"></param>
        /// <returns></returns>
        public static Byte[] ReadFileContentBytes(String _filePath) {
            //목적 경로의 파일을 읽기 전용 스트림으로 연다.
            Byte[] returnValue = null;

            // Opened outside the try, so a missing file throws; later read errors are swallowed
            // and the buffer, possibly only partly filled, is still returned.
            FileStream fs = new FileStream(_filePath, FileMode.Open, FileAccess.Read);

            try {
                //파일의 길이를 바이트로 읽는다.
                Int32 len = (Int32)fs.Length;

                //파일을 읽을 버퍼를 생성한다.
                returnValue = new Byte[len];

                Int32 rbLen = 0;
                // Read may return fewer bytes than asked, so the loop keeps filling from offset
                // dataLen; once dataLen equals len the requested count is 0, Read returns 0 and
                // the loop ends.
                Int32 dataLen = 0;

                //파일을 읽는다.
                while ((rbLen = fs.Read(returnValue, dataLen, (len - dataLen))) > 0) {
                    //다 읽어드린 길이를 증가시킨다.
                    dataLen += rbLen;
                }

            } catch (Exception) {
            }
            finally {
                fs.Close();
                fs = null;
            }

            return returnValue;
        }

        /// <summary>
        /// 파일에 데이터를 쓰는 역활을 수행함
        /// </summary>
        /// <param name="_filePath">파일 </param>
        /// <param name="_writeValue"></param>
        public static void WriteFileContent(String _filePath, String _writeValue) {

            // Creates the file or truncates an existing one; exceptions during the write are
            // ignored and the writer is closed in finally.
            StreamWriter writer = new StreamWriter(_filePath);

            try {
                writer.Write(_writeValue);
                // 파일쓰기
                writer.Close();
            } catch (System.Exception) {

            } finally {
                writer.Close();
            }
        }


        /// <summary>
        /// 폴더하위에 있는 파일을 판별해서 xml 문자열 합침
        /// </summary>
        /// <param name="_paths"></param>
        /// <param name="__b_share"></param>
        public static string XMLFileMerge(String[] _paths, Boolean __b_share = false) {
            XmlDocument  result = new XmlDocument();

            result.CreateXmlDeclaration("1.0", "utf-8", "yes");
            // All merged elements go under this single ItemInfos root; only that element's
            // OuterXml is returned, so the output carries no XML declaration.
            result.LoadXml("<ItemInfos></ItemInfos>");

            XmlElement itemInfos = result.DocumentElement;

            Int32 len = _paths.Length;

            String fileData;
            XmlDocument xdoc = new XmlDocument();
            XmlElement  makedTemporaryXml;
            for(int i = 0; i < len; i++) {
                fileData = FileHelper.ReadFileContent(_paths[i]);

                // Only empty content is skipped; content that is not well-formed XML makes LoadXml
                // throw out of this method.
                if(fileData == string.Empty) continue;
    
                // xdoc is reused, and each LoadXml replaces its previous content; nodes from it
                // belong to another document, so they are deep-copied with ImportNode before being
                // appended.
                xdoc.LoadXml(fileData);

                // loadxml로 로드했기 때문에 새로운 객체를 만든다.
                makedTemporaryXml = result.ImportNode(xdoc.DocumentElement, true) as XmlElement;

                // attribute 추가
                makedTemporaryXml.SetAttribute("_sourceFile", new FileInfo(_paths[i]).Name);

                // For example a.xml holding <Item/> is appended as <Item _sourceFile="a.xml" />,
                // recording which file each element came from.
                itemInfos.AppendChild(makedTemporaryXml);
            }

            return itemInfos.OuterXml.ToString();
        }

        /// <summary>
        /// 파일이 존재하는지 확인
        /// 있으면 이름 변경
        /// </summary>
        /// <param name="_targetPath"></param>
        /// <param name="_descToken"></param>
        /// <param name="_b_addExtension"></param>
        public static void RenameFileInExist(String _targetPath,
                                              String _descToken = "",
                                              Boolean _b_addExtension = true) {
            if (File.Exists(_targetPath) == true) {
                FileInfo fi = new FileInfo(_targetPath);

                String dir = Path.GetDirectoryName(_targetPath);
                String ext = fi.Extension;
                String name = fi.Name.Replace(ext, String.Empty);

                Int32   nextNum = 1;
                // Builds dir/name[_token]N[ext] starting at N = 1, so with _descToken "bak" an
                // existing save.dat moves to save_bak1.dat, or to save_bak2.dat if that is taken,
                // and so on until a free name is found.
                String  changeName = dir
                                    + Path.DirectorySeparatorChar
                                    + name + ((_descToken != String.Empty) == true ? "_" : String.Empty)
                                    + _descToken
                                    + (nextNum)
                                    + ((_b_addExtension == true) ? ext : String.Empty);

                while (File.Exists(changeName) == true) {
                    nextNum++;
                    changeName = dir
                               + Path.DirectorySeparatorChar
                               + name + ((_descToken != String.Empty) ? "_" : String.Empty)
                               + _descToken
                               + (nextNum)
                               + ((_b_addExtension == true) ? ext : String.Empty);
                }

                // Leaves _targetPath free for a new file; nothing happens when _targetPath does
                // not exist.
                fi.MoveTo(changeName);
            }
        }


        public static void CreateDirectory(String[] _paths) {
            Int32 len = _paths.Length;

            for (int i = 0; i < len; i++) {
                if (!Directory.Exists(_paths[i])) {
                    Directory.CreateDirectory(_paths[i]);
                }
            }
        }

        /// <summary>
        /// 폴더 복사 역활 수행
        /// </summary>
        /// <param name="_sourceDirectory"></param>
        /// <param name="_targetDirectory"></param>
        public static void CopyDirectory(String _sourceDirectory, String _targetDirectory) {
        }

        public static Boolean VersionCompare(String _resourcePath,
                                             String _filePath,
                                             String _version) {
            try {
                var doc = new XmlDocument();
                // When the local file is missing it is seeded from the Resources TextAsset; if
                // that resource is missing too, doc stays empty and the /Data lookup below throws
                // into the catch.
                if (!File.Exists(_filePath)) {
                    var txtOrg = Resources.Load(_resourcePath) as TextAsset;
                    if (txtOrg != null) {
                        FileHelper.WriteFileContent(_filePath, txtOrg.text);
                        doc.LoadXml(txtOrg.text);
                    }
                } else {
                    doc.LoadXml(FileHelper.ReadFileContent(_filePath));
                }

                // Versions match only on exact string equality with the ver attribute of the root
                // Data element.
                return _version.Equals(doc.SelectSingleNode("/Data").Attributes["ver"].Value);
            } catch (Exception e) {
                var sk = new System.Diagnostics.StackFrame(1, true);
                var ss = "file:" + Path.GetFileName(sk.GetFileName()) + " line:" + sk.GetFileLineNumber();
                MessageBox.GetInstance().ShowMessage(String.Format("FileUtil>VersionCompare exception :{0} {1}", e.Message, ss));
                return false;
            }
        }

        public static Int32 VersionCompareReturnNum(String _resourcePath,
                                              String _filePath,
                                              String _version) {
            try {
                var doc = new XmlDocument();
                if (!File.Exists(_filePath)) {
                    var txtOrg = Resources.Load(_resourcePath) as TextAsset;
                    if (txtOrg != null) {
                        FileHelper.WriteFileContent(_filePath, txtOrg.text);
                        doc.LoadXml(txtOrg.text);
                    }
                } else {
                    doc.LoadXml(FileHelper.ReadFileContent(_filePath));
                }

                String localVersion = doc.SelectSingleNode("/Data").Attributes["ver"].Value;

                // Returns -1 when IsNeedUpdate(localVersion, _version) holds, otherwise 1 when
                // IsNeedUpdate(_version, localVersion) holds, otherwise 0; errors in the catch
                // also give -1.
                return StringUtil.IsNeedUpdate(localVersion, _version) ? -1 : StringUtil.IsNeedUpdate(_version, localVersion) ? 1 : 0;
            } catch (Exception e) {
                var sk = new System.Diagnostics.StackFrame(1, true);
                var ss = "file:" + Path.GetFileName(sk.GetFileName()) + " line:" + sk.GetFileLineNumber();
                MessageBox.GetInstance().ShowMessage(String.Format("FileUtil>VersionCompare exception :{0} {1}", e.Message, ss));
                return -1;
            }
        }

        public static string StripFileName(string _fileName) {
            // Replaces each backslash, slash, colon, asterisk, question mark, double quote,
            // less-than, greater-than and pipe with an underscore, so "a:b?.txt" becomes
            // "a_b_.txt".
            return Regex.Replace(_fileName, "[\\\\/:*?\"<>|]", "_");
        }
    }
}
