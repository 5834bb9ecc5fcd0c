// 代替正式服务器的数据库：数据目录中的一个 DataContractSerializer XML 文件，修改时间变了就重读
using System;
using System.IO;
using System.Runtime.Serialization;

namespace ZALVETIA.Server
{
    class DataFile<T> where T : class, new()
    {
        private readonly string path;
        private DateTime stamp;

        public DataFile(string folder, string name)
        {
            path = Path.Combine(folder, name);
            Value = new T();
            Read();
        }

        /// <summary>
        /// 最近一次读成功的内容
        /// </summary>
        public T Value { get; private set; }

        /// <summary>
        /// 文件改过且读成功时更新 Value 并返回 true；读不了（缺文件、正在写）时下次再试
        /// </summary>
        public bool Read()
        {
            DateTime time = File.GetLastWriteTimeUtc(path);
            if (time == stamp)
            {
                return false;
            }
            try
            {
                using (FileStream stream = File.OpenRead(path))
                {
                    Value = (T)new DataContractSerializer(typeof(T)).ReadObject(stream);
                }
                stamp = time;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
