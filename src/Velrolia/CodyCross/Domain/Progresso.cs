namespace Velrolia.CodyCross.Domain
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using LiteDB;
    using MiniJSON;
    

    /// <summary>
    /// Per-language position in the campaign: the current world number (from 1), the current group
    /// index (from 0) and the phase indices finished inside that group.
    /// </summary>
    public class Progresso
    {
        public Progresso()
        {
            LanguageId = Guid.Empty;
            // A new player starts at world 1, group 0, with no phases and version 0.
            Mundo = 1;
            GrupoDeFases = 0;
            this.Fases = new List<int>();
            Versao = 0;
        }

        public Progresso(Dictionary<string, object> json) : this()
        {
            this.LanguageId = json["Language"].AsGuid();
            this.Mundo = json["Mundo"].AsInt();
            this.GrupoDeFases = json["GrupoDeFases"].AsInt();
            this.Versao = json["Versao"].AsInt();
            List<object> listFases = json["Fases"].AsList();
            foreach (object item in listFases)
            {
                Fases.Add(item.AsInt());
            }
        }

        public Progresso(Guid language) : this()
        {
            this.LanguageId = language;
        }

        [BsonId]
        public Guid LanguageId { get; set; }

        public int Mundo { get; set; }
        public int GrupoDeFases { get; set; }
        public List<int> Fases { get; set; }

        public int Versao { get; set; }

        [BsonIgnore]
        public int NumeroDoPuzzle
        {
            get
            {
                // Sequential puzzle number, counting 100 puzzles per world and 5 per group. World
                // 2, group 3 with 2 phases done gives 100 + 15 + 2 + 1 = 118.
                return ((this.Mundo - 1) * 100) + (this.GrupoDeFases * 5) + this.Fases.Count() + 1;
            }
        }

        /// <summary>
        /// Incrementa este progresso conforme a Fase finalizada.
        /// </summary>
        /// <param name="mundoObj">Mundo da fase.</param>
        /// <param name="indiceDoGrupo">Índice do grupo na ordem do mundo.</param>
        /// <param name="indiceDaFase">Índice da fase na ordem dentro do grupo.</param>
        public void IncrementarProgresso(Mundo mundoObj, int indiceDoGrupo, int indiceDaFase)
        {
            // Progress from another language's world is ignored.
            if (mundoObj.Language != this.LanguageId)
            {
                return;
            }

            // Se já acabou está fase, ignora.
            if (mundoObj.Numero < this.Mundo)
            {
                return;
            }

            // Se mesmo número de mundo mas grupo está antes do atual, ignora.
            if (mundoObj.Numero == this.Mundo && indiceDoGrupo < this.GrupoDeFases)
            {
                return;
            }

            // Moving to a later world or group discards the old group's phases and starts the new
            // group with this phase.
            if (this.Mundo < mundoObj.Numero)
            {
                this.Mundo = mundoObj.Numero;
                this.GrupoDeFases = indiceDoGrupo;
                this.Fases = new List<int>();                
                this.Fases.Add(indiceDaFase);
            }
            else if (this.GrupoDeFases < indiceDoGrupo && this.Mundo == mundoObj.Numero)
            {
                this.GrupoDeFases = indiceDoGrupo;
                this.Fases = new List<int>();                
                this.Fases.Add(indiceDaFase);
            }
            else if (!this.Fases.Contains(indiceDaFase) && this.Mundo == mundoObj.Numero && this.GrupoDeFases == indiceDoGrupo)
            {
                this.Fases.Add(indiceDaFase);
            }

            // When the phase count reaches the size of the current group, move to the next group.
            // GruposDeFases is indexed by GrupoDeFases, so that group must exist in mundoObj.
            if (this.Fases.Count() > 0 && this.Fases.Count() >= mundoObj.GruposDeFases[GrupoDeFases].Fases.Count())
            {
                this.GrupoDeFases += 1;
                this.Fases = new List<int>();
            }

            // Going past the last group rolls over to the next world at group 0. With 4 groups,
            // reaching index 4 gives Mundo + 1.
            if (this.GrupoDeFases >= mundoObj.GruposDeFases.Count())
            {
                this.Mundo = mundoObj.Numero + 1;
                this.GrupoDeFases = 0;
                this.Fases = new List<int>();
            }
        }

        /// <summary>
        /// Sincroniza as informações do progresso de acordo com o servidor da Whirlpool.
        /// Caso o progresso do Whirlpool seja maior, incrementa este objeto de acordo.
        /// Para evitar conflitos, sempre incrementa a versão deste para a maior versão encontrada caso haja algum update.
        /// </summary>
        /// <param name="progressoDoBackend">Progresso vindo do backend para fazer a sinronização.</param>
        /// <returns><c>True</c> se modificou o progresso, <c>False</c> caso contrário.</returns>
        public bool SincronizarComBackend(Progresso progressoDoBackend)
        {
            // True when every locally finished phase is also in the backend list. An empty local
            // list counts as true.
            bool fasesFinalizadasForamPassadas = true;
            
            foreach (int fase in this.Fases)
            {
                if (!progressoDoBackend.Fases.Contains(fase))
                {
                    fasesFinalizadasForamPassadas = false;
                    break;
                }
            }
            
            // If the backend is at or beyond the local position, its version is adopted before the
            // comparison below.
            bool jogadorIncrementouProgresso = 
                (progressoDoBackend.Mundo > this.Mundo) ||
                ((progressoDoBackend.Mundo == this.Mundo) && (progressoDoBackend.GrupoDeFases > this.GrupoDeFases)) ||
                ((progressoDoBackend.Mundo == this.Mundo) && (progressoDoBackend.GrupoDeFases == this.GrupoDeFases) && fasesFinalizadasForamPassadas);
        
            if(jogadorIncrementouProgresso){
                this.Versao = progressoDoBackend.Versao;
            }
            
            // Usa a maior versão encontrada entre o local e o backend.
            if (this.Versao < progressoDoBackend.Versao)
            {
                // Update na versão sempre.
                this.Versao = progressoDoBackend.Versao;

                // Remove tudo e usa o backend para voltar para trás.
                this.Mundo = progressoDoBackend.Mundo;
                this.GrupoDeFases = progressoDoBackend.GrupoDeFases;
                // The list instance is shared with the backend object, not copied.
                this.Fases = progressoDoBackend.Fases;

                return true;
            }
            else
            {
                // Caso só cresceu a fase do backend, mantem este objeto em versão local e
                // cresccer de acordo com o progresso do backend.
                if (this.Mundo < progressoDoBackend.Mundo)
                {
                    this.Mundo = progressoDoBackend.Mundo;
                    this.GrupoDeFases = progressoDoBackend.GrupoDeFases;
                    this.Fases = progressoDoBackend.Fases;
                }
                else if (this.GrupoDeFases < progressoDoBackend.GrupoDeFases && Mundo == progressoDoBackend.Mundo)
                {
                    this.GrupoDeFases = progressoDoBackend.GrupoDeFases;
                    this.Fases = progressoDoBackend.Fases;
                }
                else if (this.GrupoDeFases == progressoDoBackend.GrupoDeFases && this.Mundo == progressoDoBackend.Mundo)
                {
                    // Same world and group: backend phases are merged into the local list without
                    // duplicates.
                    foreach (int fase in progressoDoBackend.Fases)
                    {
                        if (!Fases.Contains(fase))
                        {
                            Fases.Add(fase);
                        }
                    }
                }
            }

            // Only the version-driven overwrite returns true. Advancing or merging in the else
            // branch returns false even when it changed state.
            return false;
        }

        /// <summary>
        /// Back to the starting position and version 0; the language is kept.
        /// </summary>
        public void Deletar()
        {
            this.Mundo = 1;
            this.GrupoDeFases = 0;
            this.Fases = new List<int>(); 
            this.Versao = 0;
        }

        /// <summary>
        /// A phase counts as finished when it is in an earlier world, or an earlier group of the
        /// current world, or is listed in the current group.
        /// </summary>
        public bool FaseFinalizada(int numeroDoMundo, int indiceDoGrupo, int indiceDaFase)
        {
            if (numeroDoMundo > Mundo)
            {
                return false;
            }
            if (numeroDoMundo == Mundo && indiceDoGrupo > this.GrupoDeFases)
            {
                return false;
            }
            if (numeroDoMundo == Mundo && indiceDoGrupo == this.GrupoDeFases && !Fases.Contains(indiceDaFase))
            {
                return false;
            }
            return true;
        }
    }
}
