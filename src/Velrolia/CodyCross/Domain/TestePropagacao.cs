/*
 * Keeps an index into a fixed table of four four-value lists and returns the row it selects; the
 * default index 2 yields {1, 1, 2, 2}. Id copies the static IdValue when an instance is built.
 */
using LiteDB;
using System.Collections.Generic;

namespace Velrolia.CodyCross.Domain
{
    public class TestePropagacao
    {
        public static int IdValue = 1;
        private static List<List<int>> PROPORCOES = new List<List<int>> { new List<int> { 0, 1, 1, 2 }, new List<int> { 1, 1, 1, 2 }, new List<int> { 1, 1, 2, 2 }, new List<int> { 1, 1, 2, 3 } };

        public int Id { get; set; }
        public int Indice { get; set; }
        public int MinimoDeSlotsDisponiveis { get; set; }

        public TestePropagacao()
        {
            Id = IdValue;
            Indice = 2;
            MinimoDeSlotsDisponiveis = 1;
        }

        /// <summary>
        /// Valid indices are 0 to 3; ValoresDePropagacao indexes the table directly, and it returns
        /// the shared list itself.
        /// </summary>
        public void Atualizar(int indice) {
            Indice = indice;
        }

        public List<int> ValoresDePropagacao() {
            return PROPORCOES[Indice];
        }
    }
}
