namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using LiteDB;
    using MiniJSON;

    /// <summary>
    /// Player progress in one pack, stored keyed by pack Id.
    /// </summary>
    [Serializable]
    public class PackProgresso
    {
        public PackProgresso()
        {
            // Random key until JSON or the caller sets the real pack.
            this.Pack = Guid.NewGuid();
            this.Comprado = false;
            this.Completo = false;
            this.Fases = new List<int>();
        }

        public PackProgresso(Dictionary<string, object> json) : this()
        {
            this.Pack = json["Pack"].AsGuid();
            this.Comprado = json["Comprado"].AsBoolean();
            this.Completo = json["Completo"].AsBoolean();

            foreach (object item in json["Fases"].AsList())
            {
                this.Fases.Add(item.AsInt());
            }
        }

        [BsonId]
        public Guid Pack { get; set; }

        public bool Comprado { get; set; }
        public bool Completo { get; set; }

        public List<int> Fases { get; set; }

        /// <summary>
        /// Duplicates are ignored, so the list acts as a set.
        /// </summary>
        public void AdicionarFase(int fase)
        {
            if (!this.Fases.Contains(fase))
            {
                this.Fases.Add(fase);
            }
        }

        public void Completar()
        {
            this.Completo = true;
        }

        /// <summary>
        /// Verifica se o jogador completou a fase indicada.
        /// </summary>
        /// <param name="f">A fase que deve ser verificada.</param>
        /// <returns><c>True</c> se o jogador completou a fase.</returns>
        public bool CompletouFase(int f)
        {
            // A completed pack reports every phase as done, even phases not in the list.
            return this.Completo || this.Fases.Contains(f);
        }

        /// <summary>
        /// Sincronizas este PackProgress local com o progresso do Whirlpool.
        /// Esse método é necessário para evitar conflito, já que os dois podem
        /// receber atualizações durante o período offline.
        /// </summary>
        /// <param name="progressoDoBackend">Progresso do backend novo a ser comparado.</param>
        public void SincronizarComBackend(PackProgresso progressoDoBackend)
        {
            // Purchase state always follows the backend. Completion and phases are only ever
            // added: a true on either side stays true, and the lists are unioned, so local {1,2}
            // and backend {2,5} give {1,2,5} in no guaranteed order.
            this.Comprado = progressoDoBackend.Comprado;
            this.Completo = progressoDoBackend.Completo || this.Completo;

            var localFases = new HashSet<int>(this.Fases);
            var backendFases = new HashSet<int>(progressoDoBackend.Fases);

            localFases.UnionWith(backendFases);
            this.Fases = new List<int>(localFases);
        }
    }
}
