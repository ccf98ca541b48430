/*
 * Holds one loaded form: its id and its questions in display order, as FormManager.ReadCsv builds
 * them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calrorio.Lexile
{
    public class QAFormPrototype
    {
        public string formId;

        public List<QAPrototype> qAList;

        public QAFormPrototype(string formId, List<QAPrototype> qAList)
        {
            this.formId = formId;
            this.qAList = qAList;
        }
    }

}
