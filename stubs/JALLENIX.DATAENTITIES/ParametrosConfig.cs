// Substituto (stand-in) da camada de dados JALLENIX.DATAENTITIES: em vez da tabela Parametros do banco,
// lê o arquivo Parametros.xml do diretório do programa (AppContext.BaseDirectory).
using System;
using System.Data;
using System.IO;

namespace JALLENIX.DATAENTITIES
{
    public class ParametrosConfig
    {
        public string parametroKey { get; set; }

        //Devolve as linhas de Parametros cuja chave é parametroKey (colunas parametroKey e parametroValue)
        public DataTable ListarFiltro()
        {
            DataSet dsParametros = new DataSet();
            dsParametros.ReadXml(Path.Combine(AppContext.BaseDirectory, "Parametros.xml"));

            DataTable parametros = dsParametros.Tables[0];
            DataTable result = parametros.Clone();

            foreach (DataRow row in parametros.Rows)
            {
                if (row["parametroKey"].ToString() == parametroKey)
                    result.ImportRow(row);
            }

            return result;
        }
    }
}
