/*
 * Holds a promotion's settings read from a MiniJSON dictionary and turns its two second-count
 * fields into absolute local deadlines at the moment of parsing. The parameterless constructor
 * sets defaults, and the JSON constructor chains to it and then overwrites them key by key.
 */
using System;
using System.Collections.Generic;
using Velrolia.MiniJSON;

namespace Velrolia.CodyCross.Domain
{    
    public class Promo
    {
        public Promo() {
			Id = Guid.Empty;
			MostrarAposPuzzle = 0;
            AnimarChamadaApos = 0;
            Duracao = 0;
            Active = false;
            AnimarChamadaAposDate = DateTime.MinValue;
            DuracaoDate = DateTime.MinValue;
        }
            
        /// <summary>
        /// Every key is read through the dictionary indexer, so a missing key throws. A key that is
        /// present but null leaves that count at 0 and its date at DateTime.MinValue.
        /// </summary>
        public Promo(Dictionary<string, object> json) : this()
        {
			Id = json["Id"].AsGuid();
			MostrarAposPuzzle = json["MostrarAposPuzzle"].AsInt ();
            if (json["AnimarChamadaApos"] != null)
            {
                AnimarChamadaApos = json["AnimarChamadaApos"].AsInt();
                // The deadline is measured from DateTime.Now at construction, so a value of 30
                // gives a moment 30 seconds after parsing.
                AnimarChamadaAposDate = DateTime.Now.AddSeconds(AnimarChamadaApos);
            }
            if (json["Duracao"] != null)
            {
                Duracao = json["Duracao"].AsInt();
                DuracaoDate = DateTime.Now.AddSeconds(Duracao);
            }

			Active = json ["Active"].AsBoolean ();
			QuantidadeDeTokens = json ["QuantidadeDeTokens"].AsInt ();
			// ProductId is taken from the AndroidProductId key.
			ProductId = json ["AndroidProductId"].AsString ();
			Desconto = json ["Desconto"].AsInt ();
        }

		public Guid Id {
			get;
			set;
		}

		public int MostrarAposPuzzle
		{
			get;
			set;
		}

        public int AnimarChamadaApos
        {
            get;
            set;
        }

        public int Duracao
        {
            get;
            set;
        }

        public bool Active
		{
			get;
			set;
		}

		public int QuantidadeDeTokens
		{
			get;
			set;
		}

		public string ProductId
		{
			get;
			set;
		}

		public int Desconto
		{
			get;
			set;
		}

        /// <summary>
        /// Not read from JSON, so it starts false.
        /// </summary>
        public bool HasShownAnimation
        {
            get;
            set;
        }

        public DateTime AnimarChamadaAposDate
        {
            get;
            set;
        }

        public DateTime DuracaoDate
        {
            get;
            set;
        }
	}
}
