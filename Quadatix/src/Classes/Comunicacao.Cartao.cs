using System;
using System.Collections.Generic;

namespace Quadatix.Classes
{
    public partial class Comunicacao
    {
        #region Métodos Privados - Cartões

        /// <summary>
        /// A card code as four bytes. The code is hex digits, padded on the left, so "1A2B" goes
        /// out as 00 00 1A 2B.
        /// </summary>
        private byte[] GetBytesDoCodigoDoCartao(string codigo)
        {
            byte[] bytes = new byte[4];
            codigo = codigo.PadLeft(8, '0');
            for (int i = 0; i < 4; i++)
            {
                bytes[i] = Convert.ToByte(codigo.Substring(2 * i, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Reads one card record of the reply from index inicio: four code bytes, then ten name
        /// bytes when comNome. Returns null when the code is all zero (no card there).
        /// </summary>
        private Cartao GetCartaoDoRetorno(Enumeracoes.ETipoCartao tipo, int inicio, bool comNome)
        {
            string codigo = GetCodigoDoCartao(RetornoComunicacao.Substring(inicio, 4));
            if (codigo.Equals("00000000"))
                return null;

            Cartao cartao = new Cartao(tipo, codigo);
            if (comNome)
                cartao.Nome = CleanString(RetornoComunicacao.Substring(inicio + 4, 10));
            return cartao;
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
                        for (int i = 0; i < quantidade; i++)
                        {
                            int inicio = 8 + i * tamanho;
                            Cartao cartao = GetCartaoDoRetorno(tipo, inicio + 2, comNome);
                            if (cartao == null) continue;
                            cartao.Endereco = GetInteiroDoRetorno(inicio, 2).ToString();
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

        #endregion

        #region Métodos Públicos - Cartões

        /// <summary>
        /// CC: type and four code bytes. The controller stores the card at its first free address.
        /// </summary>
        public Enumeracoes.EStatusComando SetCadastroDeCartao(Enumeracoes.ETipoCartao tipo, string codigo)
        {
            try
            {
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(tipo));
                dados.AddRange(GetBytesDoCodigoDoCartao(codigo));

                return EnvieConfiguracao("CC", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao cadastrar um cartão", GetType().Namespace, GetType().ToString(), "SetCadastroDeCartao");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// C1: type, four code bytes and ten name bytes (names longer than ten are cut).
        /// </summary>
        public Enumeracoes.EStatusComando SetCadastroDeCartaoComNome(Enumeracoes.ETipoCartao tipo, string codigo, string nome)
        {
            try
            {
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(tipo));
                dados.AddRange(GetBytesDoCodigoDoCartao(codigo));
                dados.AddRange(GetBytesDoTexto(nome, 10));

                return EnvieConfiguracao("C1", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao cadastrar um cartão com nome", GetType().Namespace, GetType().ToString(), "SetCadastroDeCartaoComNome");

                throw new Exception(mensagem);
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
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(tipo));
                dados.AddRange(operacao.LongTo2BytesRepresentation(long.Parse(endereco)));

                if (EnvieConsulta("N1", dados.ToArray(), 5))
                {
                    Cartao cartao = GetCartaoDoRetorno(tipo, 7, false);
                    if (cartao != null) cartao.Endereco = endereco;
                    return cartao;
                }
                return null;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar os dados de um cartão", GetType().Namespace, GetType().ToString(), "GetCadastroDeCartao");

                throw new Exception(mensagem);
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
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(tipo));
                dados.AddRange(GetBytesDoCodigoDoCartao(codigo));

                if (EnvieConsulta("N2", dados.ToArray(), 7))
                {
                    Cartao cartao = GetCartaoDoRetorno(tipo, 9, false);
                    if (cartao != null) cartao.Endereco = GetInteiroDoRetorno(7, 2).ToString();
                    return cartao;
                }
                return null;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar os dados de um cartão", GetType().Namespace, GetType().ToString(), "GetCadastroDeCartao");

                throw new Exception(mensagem);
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
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(tipo));
                dados.AddRange(operacao.LongTo2BytesRepresentation(long.Parse(endereco)));

                if (EnvieConsulta("N3", dados.ToArray(), 15))
                {
                    Cartao cartao = GetCartaoDoRetorno(tipo, 7, true);
                    if (cartao != null) cartao.Endereco = endereco;
                    return cartao;
                }
                return null;
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar os dados de um cartão com nome", GetType().Namespace, GetType().ToString(), "GetCadastroDeCartaoComNome");

                throw new Exception(mensagem);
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
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar os cartões de um tipo", GetType().Namespace, GetType().ToString(), "GetArquivoCartoes");

                throw new Exception(mensagem);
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
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao buscar os cartões com nome de um tipo", GetType().Namespace, GetType().ToString(), "GetArquivoCartoesComNome");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// D1: type and four code bytes. 'p' when no such card is registered.
        /// </summary>
        public Enumeracoes.EStatusComando DeletaRegistroDeCartao(string codigo, Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(tipo));
                dados.AddRange(GetBytesDoCodigoDoCartao(codigo));

                return EnvieConfiguracao("D1", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao apagar um cartão", GetType().Namespace, GetType().ToString(), "DeletaRegistroDeCartao");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// D2: type and two address bytes. 'p' when the address is free.
        /// </summary>
        public Enumeracoes.EStatusComando DeletaRegistroDeCartao(Enumeracoes.ETipoCartao tipo, string endereco)
        {
            try
            {
                List<byte> dados = new List<byte>();
                dados.Add(Convert.ToByte(tipo));
                dados.AddRange(operacao.LongTo2BytesRepresentation(long.Parse(endereco)));

                return EnvieConfiguracao("D2", dados.ToArray());
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao apagar um cartão", GetType().Namespace, GetType().ToString(), "DeletaRegistroDeCartao");

                throw new Exception(mensagem);
            }
        }

        /// <summary>
        /// D3: the type only. Every card of that type is deleted; TODOS deletes every card.
        /// </summary>
        public Enumeracoes.EStatusComando DeletaRegistroDeCartao(Enumeracoes.ETipoCartao tipo)
        {
            try
            {
                return EnvieConfiguracao("D3", new byte[] { Convert.ToByte(tipo) });
            }
            catch (Exception ex)
            {
                string mensagem;
                if (ex.Message.Contains("Erro:"))
                    mensagem = ex.Message;
                else
                    mensagem = operacao.GetMensagemDeErro(ex, "Erro ao apagar os cartões de um tipo", GetType().Namespace, GetType().ToString(), "DeletaRegistroDeCartao");

                throw new Exception(mensagem);
            }
        }
        #endregion
    }
}
