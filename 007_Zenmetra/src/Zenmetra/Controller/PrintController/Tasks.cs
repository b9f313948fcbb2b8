/*
 * One print task made of a task ID, a preview flag with its type, the target printer name, and the
 * documents to print.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

using Zenmetra.Controller;


namespace Zenmetra.Controller.PrintController
{
    /***** 请求类 *****/
    public class Tasks  //内嵌的打印单据任务类
    {
        private List<Document> mDocuments;      //document 类由内嵌的多个单据组成
        public string taskID { get; set; }
        public bool preview { get; set; }
        public string printer { get; set; }
        public string previewType{ get; set;}

        public List<Document> documents    //document的属性 由若干document-model类型的对象组成
        {
            // Creates an empty list on first read, so Add works on a new task without setup.
            // Assigning null only defers that to the next read, and the getter never returns null.
            get
            {
                if (mDocuments == null)
                {
                    mDocuments = new List<Document>();
                }
                return mDocuments;
            }
            set { mDocuments = value; }
        }
    }
}
