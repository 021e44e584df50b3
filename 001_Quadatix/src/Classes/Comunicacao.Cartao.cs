using System;
using System.Collections.Generic;
using System.Linq;

namespace Quadatix.Classes
{
    public partial class Comunicacao
    {
        #region Métodos Privados - Cartões

        /// <summary>
        /// Writes a card code as four bytes from index inicio of ByteArray. The code is one to
        /// eight hex digits, padded on the left, so "1A2B" goes out as 00 00 1A 2B. Anything
        /// else throws before a byte is sent.
        /// </summary>
        private void SetCodigoDoCartao(string codigo, int inicio)
        {
            if (string.IsNullOrEmpty(codigo) || codigo.Length > 8 || !codigo.All(Uri.IsHexDigit))
                throw new Exception(string.Format("Código de cartão inválido: \"{0}\". Use de 1 a 8 dígitos hexadecimais.", codigo));

            codigo = codigo.PadLeft(8, '0');
            for (int i = 0; i < 4; i++)
            {
                ByteArray[inicio + i] = Convert.ToByte(codigo.Substring(2 * i, 2), 16);
            }
        }

        /// <summary>
        /// Writes a card address as two big-endian bytes from index inicio of ByteArray. A
        /// non-numeric address throws, as in GetCadastroCartaoNomeNivel.
        /// </summary>
        private void SetEnderecoDoCartao(string endereco, int inicio)
        {
            byte[] b = operacao.LongTo2BytesRepresentation(long.Parse(endereco));
            ByteArray[inicio] = b[0];
            ByteArray[inicio + 1] = b[1];
        }

        /// <summary>
        /// Writes a name as ten bytes from index inicio of ByteArray, the way C2 does: longer
        /// names are cut to ten characters and unused bytes stay zero.
        /// </summary>
        private void SetNomeDoCartao(string nome, int inicio)
        {
            for (int i = 0; i < Math.Min(nome.Length, 10); i++)
            {
                ByteArray[inicio + i] = Convert.ToByte(nome[i]);
            }
        }

        /// <summary>
        /// Reads one card record of the reply from index inicio: four code bytes, then ten name
        /// bytes when comNome. Returns null when the code is all zero (no card there).
        /// </summary>
        private Cartao GetCartaoDoRetorno(Enumeracoes.ETipoCartao tipo, int inicio, bool comNome)
        {
            if (BytesRecebidos.Skip(inicio).Take(4).All(b => b == 0))
                return null;

            string codigo = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", BytesRecebidos[inicio], BytesRecebidos[inicio + 1], BytesRecebidos[inicio + 2], BytesRecebidos[inicio + 3]);
            Cartao cartao = new Cartao(tipo, codigo);
            if (comNome)
                cartao.Nome = CleanString(RetornoComunicacao.Substring(inicio + 4, 10));
            return cartao;
        }

        /// <summary>
        /// Sends the request built in ByteArray and tells whether a valid reply under the same
        /// letters came back with n data bytes.
        /// </summary>
        private bool EnvieConsultaDeCartao(string comando, int n)
        {
            return ComunicacaoConcentrador(comando, 1, true, true) && VerifiqueSeRetornoEhValido(comando) && BytesRecebidos[5] == n;
        }

        /// <summary>
        /// Reads the cards of one type in batches (LF, or L4 when comNome). Each 'L' reply holds
        /// [7] the number of cards, then per card two address bytes and the record that
        /// GetCartaoDoRetorno reads. Every batch is confirmed before the next 'I'; 'f' ends the
        /// list. Returns null when the controller does not answer.
        /// </summary>
        private List<Cartao> GetArquivoDeCartoes(Enumeracoes.ETipoCartao tipo, bool comNome)
        {
            List<Cartao> cartoes = new List<Cartao>();
            int tamanho = comNome ? 16 : 6;

            while (true)
            {
                char? status = comNome ? IniciarBuscaCartoesComNome(tipo) : IniciarBuscaCartoes(tipo);
                if (status == null) return null;

                switch (GetStatusDaLeituraDoConcentrador(status.Value))
                {
                    case Enumeracoes.EStatusLeituraDoConcentrador.SeguirComLeitura:
                        int quantidade = BytesRecebidos[7];
                        if (BytesRecebidos[5] != 2 + quantidade * tamanho)
                            throw new Exception("Lote de cartões com tamanho inválido.");

                        for (int i = 0; i < quantidade; i++)
                        {
                            int inicio = 8 + i * tamanho;
                            Cartao cartao = GetCartaoDoRetorno(tipo, inicio + 2, comNome);
                            if (cartao == null) continue;
                            cartao.Endereco = ((BytesRecebidos[inicio] << 8) + BytesRecebidos[inicio + 1]).ToString();
                            cartoes.Add(cartao);
                        }

                        bool confirmado = comNome ? ConfirmarRecebimentoDeLoteDeCartoesComNome(tipo) : ConfirmarRecebimentoDeLoteDeCartoes(tipo);
                        if (!confirmado)
                            throw new Exception("O concentrador não confirmou o recebimento do lote de cartões.");
                        break;
                    case Enumeracoes.EStatusLeituraDoConcentrador.FimDoArquivo:
                        return cartoes;
                    case Enumeracoes.EStatusLeituraDoConcentrador.ErroDeParametro:
                        throw new Exception("Tipo de cartão inválido.");
                    default:
                        throw new Exception("Falha no processamento da leitura dos cartões.");
                }
            }
        }

        /// <summary>
        /// Wraps an error the way every method of this class does.
        /// </summary>
        private Exception GetErroDeCartao(Exception ex, string descricao, string metodo)
        {
            if (ex.Message.Contains("Erro:"))
                return new Exception(ex.Message);
            return new Exception(operacao.GetMensagemDeErro(ex, descricao, GetType().Namespace, GetType().ToString(), metodo));
        }
        #endregion

        #region Métodos Públicos - Cartões

        /// <summary>
        /// CC: type and four code bytes. The controller stores the card at its first free address.
        /// </summary>
        public Enumeracoes.EStatusComando SetCadastroDeCartao(Enumeracoes.ETipoCartao tipo, string codigo)
        {
            try
            {
                string comando = "CC";
                SetInicioDoFrame(comando, 5);
                ByteArray[6] = Convert.ToByte(tipo);
                SetCodigoDoCartao(codigo, 7);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao cadastrar um cartão", "SetCadastroDeCartao");
            }
        }

        /// <summary>
        /// C1: type, four code bytes and ten name bytes (names longer than ten are cut).
        /// </summary>
        public Enumeracoes.EStatusComando SetCadastroDeCartaoComNome(Enumeracoes.ETipoCartao tipo, string codigo, string nome)
        {
            try
            {
                string comando = "C1";
                SetInicioDoFrame(comando, 15);
                ByteArray[6] = Convert.ToByte(tipo);
                SetCodigoDoCartao(codigo, 7);
                SetNomeDoCartao(nome, 11);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao cadastrar um cartão com nome", "SetCadastroDeCartaoComNome");
            }
        }

        /// <summary>
        /// N1: type and two address bytes. The reply holds the type and the four code bytes
        /// (all zero when the address is free, which returns null).
        /// </summary>
        public Cartao GetCadastroDeCartao(Enumeracoes.ETipoCartao tipo, string endereco)
        {
            try
            {
                string comando = "N1";
                SetInicioDoFrame(comando, 3);
                ByteArray[6] = Convert.ToByte(tipo);
                SetEnderecoDoCartao(endereco, 7);
                SetFimDoFrame();

                if (EnvieConsultaDeCartao(comando, 5))
                {
                    Cartao cartao = GetCartaoDoRetorno(tipo, 7, false);
                    if (cartao != null) cartao.Endereco = endereco;
                    return cartao;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao buscar os dados de um cartão", "GetCadastroDeCartao");
            }
        }

        /// <summary>
        /// N2: type and four code bytes. The reply holds the type, the two address bytes and the
        /// four code bytes (all zero when the card is not registered, which returns null).
        /// </summary>
        public Cartao GetCadastroDeCartao(string codigo, Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                string comando = "N2";
                SetInicioDoFrame(comando, 5);
                ByteArray[6] = Convert.ToByte(tipo);
                SetCodigoDoCartao(codigo, 7);
                SetFimDoFrame();

                if (EnvieConsultaDeCartao(comando, 7))
                {
                    Cartao cartao = GetCartaoDoRetorno(tipo, 9, false);
                    if (cartao != null) cartao.Endereco = ((BytesRecebidos[7] << 8) + BytesRecebidos[8]).ToString();
                    return cartao;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao buscar os dados de um cartão", "GetCadastroDeCartao");
            }
        }

        /// <summary>
        /// N3: type and two address bytes. The reply holds the type, the four code bytes and the
        /// ten name bytes.
        /// </summary>
        public Cartao GetCadastroDeCartaoComNome(Enumeracoes.ETipoCartao tipo, string endereco)
        {
            try
            {
                string comando = "N3";
                SetInicioDoFrame(comando, 3);
                ByteArray[6] = Convert.ToByte(tipo);
                SetEnderecoDoCartao(endereco, 7);
                SetFimDoFrame();

                if (EnvieConsultaDeCartao(comando, 15))
                {
                    Cartao cartao = GetCartaoDoRetorno(tipo, 7, true);
                    if (cartao != null) cartao.Endereco = endereco;
                    return cartao;
                }
                return null;
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao buscar os dados de um cartão com nome", "GetCadastroDeCartaoComNome");
            }
        }

        /// <summary>
        /// All cards of one type, with their addresses, in the controller's order (LF batches).
        /// </summary>
        public List<Cartao> GetArquivoCartoes(Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                return GetArquivoDeCartoes(tipo, false);
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao buscar os cartões de um tipo", "GetArquivoCartoes");
            }
        }

        /// <summary>
        /// All cards of one type with their names (L4 batches).
        /// </summary>
        public List<Cartao> GetArquivoCartoesComNome(Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                return GetArquivoDeCartoes(tipo, true);
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao buscar os cartões com nome de um tipo", "GetArquivoCartoesComNome");
            }
        }

        /// <summary>
        /// D1: type and four code bytes. 'p' when no such card is registered.
        /// </summary>
        public Enumeracoes.EStatusComando DeletaRegistroDeCartao(string codigo, Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                string comando = "D1";
                SetInicioDoFrame(comando, 5);
                ByteArray[6] = Convert.ToByte(tipo);
                SetCodigoDoCartao(codigo, 7);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao apagar um cartão", "DeletaRegistroDeCartao");
            }
        }

        /// <summary>
        /// D2: type and two address bytes. 'p' when the address is free.
        /// </summary>
        public Enumeracoes.EStatusComando DeletaRegistroDeCartao(Enumeracoes.ETipoCartao tipo, string endereco)
        {
            try
            {
                string comando = "D2";
                SetInicioDoFrame(comando, 3);
                ByteArray[6] = Convert.ToByte(tipo);
                SetEnderecoDoCartao(endereco, 7);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao apagar um cartão", "DeletaRegistroDeCartao");
            }
        }

        /// <summary>
        /// D3: the type only. Every card of that type is deleted; TODOS deletes every card.
        /// </summary>
        public Enumeracoes.EStatusComando DeletaRegistroDeCartao(Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                string comando = "D3";
                SetInicioDoFrame(comando, 1);
                ByteArray[6] = Convert.ToByte(tipo);
                SetFimDoFrame();

                return AguardeConfirmacaoDoConcentrador(comando);
            }
            catch (Exception ex)
            {
                throw GetErroDeCartao(ex, "Erro ao apagar os cartões de um tipo", "DeletaRegistroDeCartao");
            }
        }
        #endregion
    }
}
