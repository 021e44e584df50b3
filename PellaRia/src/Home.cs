/*
 * Builds a Windows Forms test window that passes each button press to one shared Exemplo instance
 * and shows what comes back. The serial and TCP/IP connect buttons pass the raw text of their
 * boxes, and the USB button passes nothing. The firmware buttons pass the path box text. For clock
 * polling, a one-second timer is started and stopped from the toolbar. On each tick it reads the
 * controller clock and appends the reading to a multiline box, which the refresh button clears.
 * Query results are formatted into message boxes, and every handler that calls the controller,
 * except the three connect buttons, catches exceptions and shows their stack trace.
 */
namespace PellaRia
{
    using Quadatix.Classes;
    using Quadatix.Estruturas_de_Dados;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Reflection;
    using System.Windows.Forms;

    /// <summary>
    /// Test form with two tabs. The first tab holds the connection, firmware and clock polling
    /// controls. The second holds one-shot queries whose results appear in message boxes.
    /// </summary>
    public class Home : Form
    {
        /// <summary>
        /// All controller calls from this form go through this single instance, created once in the
        /// constructor.
        /// </summary>
        private Exemplo exemplo;
        /// <summary>
        /// This is the only timer that tsbStart and tsbPause control. A Windows Forms timer ticks
        /// on the UI thread, so each clock read holds up the window for as long as the call takes.
        /// </summary>
        private System.Windows.Forms.Timer timer;
        private IContainer components;
        /// <summary>
        /// Its Tick goes to the same timer_Tick handler as timer, but this form only ever starts
        /// and stops timer.
        /// </summary>
        private System.Windows.Forms.Timer PoolRelogio;
        private TabControl tabControl1;
        private TabPage tabComunicacao;
        private GroupBox grbPoolRelogio;
        private TextBox txtPoolRelogio;
        private ToolStrip toolStrip1;
        private ToolStripButton tsbStart;
        private ToolStripButton tsbPause;
        private ToolStripButton tsbRefresh;
        private ToolStripButton tsbSetRelogio;
        private GroupBox grbFirmware;
        private TextBox txtCaminhoFirmware;
        private Button btnExecuteFirmware;
        private Label lblCaminhoFirmware;
        private Button btnStopFirmware;
        private Button btnStartFirmware;
        private Button btnEnviarFirmware;
        private GroupBox grbComunicacao;
        private GroupBox grbTCPIP;
        private CheckBox chbDHCP;
        private TextBox txtGateway;
        private Label lblGateway;
        private TextBox txtDNS;
        private Label lblDNS;
        private TextBox txtMascara;
        private Label lblMascara;
        private TextBox txtPortaTCP;
        private Label lblPortaTCP;
        private Button btnConectarTCP;
        private TextBox txtIP;
        private Label lblIP;
        private GroupBox grbUSB;
        private TextBox txtVID;
        private Label lblVID;
        private Button btnConectarUSB;
        private TextBox txtPID;
        private Label lblPID;
        private GroupBox grbSerial;
        private Button btnConectarSerial;
        private TextBox txtPorta;
        private Label lblPorta;
        private TabPage tabOutrosTestes;
        private GroupBox grbBicos;
        private GroupBox grbConfiguracoes;
        private GroupBox grbAbastecimentos;
        private GroupBox grbStatus;
        private Button btnStatusBico1;
        private Button btnConfigSMTP;
        private Button btnAbsPAF;
        private Button btnTestarComunicacao;
        private Button btnVersaoHardware;
        private Button btPreset;
        private Button btnStatusTodosBicos;
        private Button btnStatusBico2;

        /// <summary>
        /// InitializeComponent builds the controls and wires their events. exemplo and timer are
        /// set afterwards, which is still before Load fires or any click can arrive, because the
        /// form has not been shown yet.
        /// </summary>
        public Home()
        {
            this.InitializeComponent();
            this.exemplo = new Exemplo();
            // One reading a second. This timer is created here rather than in components, and only
            // tsbStart and tsbPause start and stop it.
            this.timer = new System.Windows.Forms.Timer { Interval = 0x3e8 };
            // The handler is subscribed only once, so starting, pausing and restarting the timer
            // never doubles the reads per tick.
            this.timer.Tick += new EventHandler(this.timer_Tick);
        }

        /// <summary>
        /// components owns PoolRelogio, which InitializeComponent creates.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // disposing is true when the call comes through Dispose() and false when it comes from
            // the finalizer, and managed components are released only in the first case.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All controls are created first and layout is suspended on each container. Properties and
        /// children are set next, and layout is resumed only at the end, so the form lays out once
        /// rather than after every property change. Sizes are in pixels, written in hex. For
        /// example, the tab control is 0x217 by 0x1ae (535 by 430) at (12, 12), inside a client
        /// area of 0x22b by 0x1bc (555 by 444), which leaves 8 px on the right and 2 px at the
        /// bottom.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.PoolRelogio = new System.Windows.Forms.Timer(this.components);
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabComunicacao = new System.Windows.Forms.TabPage();
            this.grbPoolRelogio = new System.Windows.Forms.GroupBox();
            this.txtPoolRelogio = new System.Windows.Forms.TextBox();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.tsbStart = new System.Windows.Forms.ToolStripButton();
            this.tsbPause = new System.Windows.Forms.ToolStripButton();
            this.tsbRefresh = new System.Windows.Forms.ToolStripButton();
            this.tsbSetRelogio = new System.Windows.Forms.ToolStripButton();
            this.grbFirmware = new System.Windows.Forms.GroupBox();
            this.txtCaminhoFirmware = new System.Windows.Forms.TextBox();
            this.btnExecuteFirmware = new System.Windows.Forms.Button();
            this.lblCaminhoFirmware = new System.Windows.Forms.Label();
            this.btnStopFirmware = new System.Windows.Forms.Button();
            this.btnStartFirmware = new System.Windows.Forms.Button();
            this.btnEnviarFirmware = new System.Windows.Forms.Button();
            this.grbComunicacao = new System.Windows.Forms.GroupBox();
            this.grbTCPIP = new System.Windows.Forms.GroupBox();
            this.chbDHCP = new System.Windows.Forms.CheckBox();
            this.txtGateway = new System.Windows.Forms.TextBox();
            this.lblGateway = new System.Windows.Forms.Label();
            this.txtDNS = new System.Windows.Forms.TextBox();
            this.lblDNS = new System.Windows.Forms.Label();
            this.txtMascara = new System.Windows.Forms.TextBox();
            this.lblMascara = new System.Windows.Forms.Label();
            this.txtPortaTCP = new System.Windows.Forms.TextBox();
            this.lblPortaTCP = new System.Windows.Forms.Label();
            this.btnConectarTCP = new System.Windows.Forms.Button();
            this.txtIP = new System.Windows.Forms.TextBox();
            this.lblIP = new System.Windows.Forms.Label();
            this.grbUSB = new System.Windows.Forms.GroupBox();
            this.txtVID = new System.Windows.Forms.TextBox();
            this.lblVID = new System.Windows.Forms.Label();
            this.btnConectarUSB = new System.Windows.Forms.Button();
            this.txtPID = new System.Windows.Forms.TextBox();
            this.lblPID = new System.Windows.Forms.Label();
            this.grbSerial = new System.Windows.Forms.GroupBox();
            this.btnConectarSerial = new System.Windows.Forms.Button();
            this.txtPorta = new System.Windows.Forms.TextBox();
            this.lblPorta = new System.Windows.Forms.Label();
            this.tabOutrosTestes = new System.Windows.Forms.TabPage();
            this.grbBicos = new System.Windows.Forms.GroupBox();
            this.btnStatusBico2 = new System.Windows.Forms.Button();
            this.btnStatusTodosBicos = new System.Windows.Forms.Button();
            this.btPreset = new System.Windows.Forms.Button();
            this.btnStatusBico1 = new System.Windows.Forms.Button();
            this.grbConfiguracoes = new System.Windows.Forms.GroupBox();
            this.btnConfigSMTP = new System.Windows.Forms.Button();
            this.grbAbastecimentos = new System.Windows.Forms.GroupBox();
            this.btnAbsPAF = new System.Windows.Forms.Button();
            this.grbStatus = new System.Windows.Forms.GroupBox();
            this.btnVersaoHardware = new System.Windows.Forms.Button();
            this.btnTestarComunicacao = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabComunicacao.SuspendLayout();
            this.grbPoolRelogio.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.grbFirmware.SuspendLayout();
            this.grbComunicacao.SuspendLayout();
            this.grbTCPIP.SuspendLayout();
            this.grbUSB.SuspendLayout();
            this.grbSerial.SuspendLayout();
            this.tabOutrosTestes.SuspendLayout();
            this.grbBicos.SuspendLayout();
            this.grbConfiguracoes.SuspendLayout();
            this.grbAbastecimentos.SuspendLayout();
            this.grbStatus.SuspendLayout();
            base.SuspendLayout();
            this.PoolRelogio.Tick += new EventHandler(this.timer_Tick);
            this.tabControl1.Controls.Add(this.tabComunicacao);
            this.tabControl1.Controls.Add(this.tabOutrosTestes);
            this.tabControl1.Location = new System.Drawing.Point(12, 12);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(0x217, 0x1ae);
            this.tabControl1.TabIndex = 7;
            this.tabComunicacao.Controls.Add(this.grbPoolRelogio);
            this.tabComunicacao.Controls.Add(this.grbFirmware);
            this.tabComunicacao.Controls.Add(this.grbComunicacao);
            this.tabComunicacao.Location = new System.Drawing.Point(4, 0x16);
            this.tabComunicacao.Name = "tabComunicacao";
            this.tabComunicacao.Padding = new System.Windows.Forms.Padding(3);
            this.tabComunicacao.Size = new System.Drawing.Size(0x20f, 0x194);
            this.tabComunicacao.TabIndex = 0;
            this.tabComunicacao.Text = "Comunicação";
            this.tabComunicacao.UseVisualStyleBackColor = true;
            this.grbPoolRelogio.Controls.Add(this.txtPoolRelogio);
            this.grbPoolRelogio.Controls.Add(this.toolStrip1);
            this.grbPoolRelogio.Location = new System.Drawing.Point(0xc0, 0x87);
            this.grbPoolRelogio.Name = "grbPoolRelogio";
            this.grbPoolRelogio.Size = new System.Drawing.Size(320, 0x109);
            this.grbPoolRelogio.TabIndex = 9;
            this.grbPoolRelogio.TabStop = false;
            this.grbPoolRelogio.Text = "Pool de Leitura do Relógio";
            this.txtPoolRelogio.Location = new System.Drawing.Point(9, 0x29);
            this.txtPoolRelogio.Multiline = true;
            this.txtPoolRelogio.Name = "txtPoolRelogio";
            this.txtPoolRelogio.Size = new System.Drawing.Size(0x12e, 0xda);
            this.txtPoolRelogio.TabIndex = 1;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.tsbStart, this.tsbPause, this.tsbRefresh, this.tsbSetRelogio });
            this.toolStrip1.Location = new System.Drawing.Point(3, 0x10);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(0x13a, 0x19);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            this.tsbStart.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbStart.Image = Properties.Resources.Play;
            this.tsbStart.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbStart.Name = "tsbStart";
            this.tsbStart.Size = new System.Drawing.Size(0x17, 0x16);
            this.tsbStart.Click += new EventHandler(this.tsbStart_Click);
            this.tsbPause.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbPause.Image = Properties.Resources.Pause;
            this.tsbPause.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbPause.Name = "tsbPause";
            this.tsbPause.Size = new System.Drawing.Size(0x17, 0x16);
            this.tsbPause.Click += new EventHandler(this.tsbPause_Click);
            this.tsbRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbRefresh.Image = Properties.Resources.Atualizar;
            this.tsbRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbRefresh.Name = "tsbRefresh";
            this.tsbRefresh.Size = new System.Drawing.Size(0x17, 0x16);
            this.tsbRefresh.Click += new EventHandler(this.tsbRefresh_Click);
            this.tsbSetRelogio.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsbSetRelogio.Image = Properties.Resources.Relogio;
            this.tsbSetRelogio.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsbSetRelogio.Name = "tsbSetRelogio";
            this.tsbSetRelogio.Size = new System.Drawing.Size(0x17, 0x16);
            this.tsbSetRelogio.Text = "toolStripButton1";
            this.tsbSetRelogio.Click += new EventHandler(this.tsbSetRelogio_Click);
            this.grbFirmware.Controls.Add(this.txtCaminhoFirmware);
            this.grbFirmware.Controls.Add(this.btnExecuteFirmware);
            this.grbFirmware.Controls.Add(this.lblCaminhoFirmware);
            this.grbFirmware.Controls.Add(this.btnStopFirmware);
            this.grbFirmware.Controls.Add(this.btnStartFirmware);
            this.grbFirmware.Controls.Add(this.btnEnviarFirmware);
            this.grbFirmware.Location = new System.Drawing.Point(0xc0, 6);
            this.grbFirmware.Name = "grbFirmware";
            this.grbFirmware.Size = new System.Drawing.Size(320, 0x7b);
            this.grbFirmware.TabIndex = 8;
            this.grbFirmware.TabStop = false;
            this.grbFirmware.Text = "Gravar Firmware";
            this.txtCaminhoFirmware.Location = new System.Drawing.Point(9, 0x26);
            this.txtCaminhoFirmware.Name = "txtCaminhoFirmware";
            this.txtCaminhoFirmware.Size = new System.Drawing.Size(0x12e, 20);
            this.txtCaminhoFirmware.TabIndex = 5;
            this.btnExecuteFirmware.Location = new System.Drawing.Point(0xa3, 0x5d);
            this.btnExecuteFirmware.Name = "btnExecuteFirmware";
            this.btnExecuteFirmware.Size = new System.Drawing.Size(0x94, 0x17);
            this.btnExecuteFirmware.TabIndex = 4;
            this.btnExecuteFirmware.Text = "Executar Firmware";
            this.btnExecuteFirmware.UseVisualStyleBackColor = true;
            this.btnExecuteFirmware.Click += new EventHandler(this.btnExecuteFirmware_Click);
            this.lblCaminhoFirmware.AutoSize = true;
            this.lblCaminhoFirmware.Location = new System.Drawing.Point(6, 0x13);
            this.lblCaminhoFirmware.Name = "lblCaminhoFirmware";
            this.lblCaminhoFirmware.Size = new System.Drawing.Size(0x6f, 13);
            this.lblCaminhoFirmware.TabIndex = 6;
            this.lblCaminhoFirmware.Text = "Caminho do Firmware:";
            this.btnStopFirmware.Location = new System.Drawing.Point(0xa3, 0x40);
            this.btnStopFirmware.Name = "btnStopFirmware";
            this.btnStopFirmware.Size = new System.Drawing.Size(0x94, 0x17);
            this.btnStopFirmware.TabIndex = 3;
            this.btnStopFirmware.Text = "Encerrar Envio do Firmware";
            this.btnStopFirmware.UseVisualStyleBackColor = true;
            this.btnStopFirmware.Click += new EventHandler(this.btnStopFirmware_Click);
            this.btnStartFirmware.Location = new System.Drawing.Point(9, 0x40);
            this.btnStartFirmware.Name = "btnStartFirmware";
            this.btnStartFirmware.Size = new System.Drawing.Size(0x94, 0x17);
            this.btnStartFirmware.TabIndex = 1;
            this.btnStartFirmware.Text = "Iniciar Envio do Firmware";
            this.btnStartFirmware.UseVisualStyleBackColor = true;
            this.btnStartFirmware.Click += new EventHandler(this.btnStartFirmware_Click);
            this.btnEnviarFirmware.Location = new System.Drawing.Point(9, 0x5d);
            this.btnEnviarFirmware.Name = "btnEnviarFirmware";
            this.btnEnviarFirmware.Size = new System.Drawing.Size(0x94, 0x17);
            this.btnEnviarFirmware.TabIndex = 2;
            this.btnEnviarFirmware.Text = "Enviar Firmware";
            this.btnEnviarFirmware.UseVisualStyleBackColor = true;
            this.btnEnviarFirmware.Click += new EventHandler(this.btnEnviarFirmware_Click);
            this.grbComunicacao.Controls.Add(this.grbTCPIP);
            this.grbComunicacao.Controls.Add(this.grbUSB);
            this.grbComunicacao.Controls.Add(this.grbSerial);
            this.grbComunicacao.Location = new System.Drawing.Point(3, 6);
            this.grbComunicacao.Name = "grbComunicacao";
            this.grbComunicacao.Size = new System.Drawing.Size(0xb7, 0x18a);
            this.grbComunicacao.TabIndex = 7;
            this.grbComunicacao.TabStop = false;
            this.grbComunicacao.Text = "Configuração da Comunicação";
            this.grbTCPIP.Controls.Add(this.chbDHCP);
            this.grbTCPIP.Controls.Add(this.txtGateway);
            this.grbTCPIP.Controls.Add(this.lblGateway);
            this.grbTCPIP.Controls.Add(this.txtDNS);
            this.grbTCPIP.Controls.Add(this.lblDNS);
            this.grbTCPIP.Controls.Add(this.txtMascara);
            this.grbTCPIP.Controls.Add(this.lblMascara);
            this.grbTCPIP.Controls.Add(this.txtPortaTCP);
            this.grbTCPIP.Controls.Add(this.lblPortaTCP);
            this.grbTCPIP.Controls.Add(this.btnConectarTCP);
            this.grbTCPIP.Controls.Add(this.txtIP);
            this.grbTCPIP.Controls.Add(this.lblIP);
            this.grbTCPIP.Location = new System.Drawing.Point(9, 0xcf);
            this.grbTCPIP.Name = "grbTCPIP";
            this.grbTCPIP.Size = new System.Drawing.Size(0xa2, 0xb2);
            this.grbTCPIP.TabIndex = 3;
            this.grbTCPIP.TabStop = false;
            this.grbTCPIP.Text = "TCP/IP";
            this.chbDHCP.AutoSize = true;
            this.chbDHCP.Location = new System.Drawing.Point(10, 0x99);
            this.chbDHCP.Name = "chbDHCP";
            this.chbDHCP.Size = new System.Drawing.Size(0x38, 0x11);
            this.chbDHCP.TabIndex = 14;
            this.chbDHCP.Text = "DHCP";
            this.chbDHCP.UseVisualStyleBackColor = true;
            this.txtGateway.Location = new System.Drawing.Point(0x37, 0x7b);
            this.txtGateway.Name = "txtGateway";
            this.txtGateway.Size = new System.Drawing.Size(100, 20);
            this.txtGateway.TabIndex = 12;
            this.lblGateway.AutoSize = true;
            this.lblGateway.Location = new System.Drawing.Point(7, 0x7e);
            this.lblGateway.Name = "lblGateway";
            this.lblGateway.Size = new System.Drawing.Size(0x34, 13);
            this.lblGateway.TabIndex = 13;
            this.lblGateway.Text = "Gateway:";
            this.txtDNS.Location = new System.Drawing.Point(0x37, 0x61);
            this.txtDNS.Name = "txtDNS";
            this.txtDNS.Size = new System.Drawing.Size(100, 20);
            this.txtDNS.TabIndex = 10;
            this.lblDNS.AutoSize = true;
            this.lblDNS.Location = new System.Drawing.Point(7, 100);
            this.lblDNS.Name = "lblDNS";
            this.lblDNS.Size = new System.Drawing.Size(0x21, 13);
            this.lblDNS.TabIndex = 11;
            this.lblDNS.Text = "DNS:";
            this.txtMascara.Location = new System.Drawing.Point(0x37, 0x47);
            this.txtMascara.Name = "txtMascara";
            this.txtMascara.Size = new System.Drawing.Size(100, 20);
            this.txtMascara.TabIndex = 8;
            this.lblMascara.AutoSize = true;
            this.lblMascara.Location = new System.Drawing.Point(7, 0x4a);
            this.lblMascara.Name = "lblMascara";
            this.lblMascara.Size = new System.Drawing.Size(0x30, 13);
            this.lblMascara.TabIndex = 9;
            this.lblMascara.Text = "Mascara";
            this.txtPortaTCP.Location = new System.Drawing.Point(0x37, 0x2d);
            this.txtPortaTCP.Name = "txtPortaTCP";
            this.txtPortaTCP.Size = new System.Drawing.Size(100, 20);
            this.txtPortaTCP.TabIndex = 6;
            this.lblPortaTCP.AutoSize = true;
            this.lblPortaTCP.Location = new System.Drawing.Point(7, 0x30);
            this.lblPortaTCP.Name = "lblPortaTCP";
            this.lblPortaTCP.Size = new System.Drawing.Size(0x23, 13);
            this.lblPortaTCP.TabIndex = 7;
            this.lblPortaTCP.Text = "Porta:";
            this.btnConectarTCP.Location = new System.Drawing.Point(0x61, 0x95);
            this.btnConectarTCP.Name = "btnConectarTCP";
            this.btnConectarTCP.Size = new System.Drawing.Size(0x3a, 0x17);
            this.btnConectarTCP.TabIndex = 5;
            this.btnConectarTCP.Text = "Conectar";
            this.btnConectarTCP.UseVisualStyleBackColor = true;
            this.btnConectarTCP.Click += new EventHandler(this.btnConectarTCP_Click);
            this.txtIP.Location = new System.Drawing.Point(0x37, 0x13);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new System.Drawing.Size(100, 20);
            this.txtIP.TabIndex = 3;
            this.lblIP.AutoSize = true;
            this.lblIP.Location = new System.Drawing.Point(7, 0x16);
            this.lblIP.Name = "lblIP";
            this.lblIP.Size = new System.Drawing.Size(20, 13);
            this.lblIP.TabIndex = 4;
            this.lblIP.Text = "IP:";
            this.grbUSB.Controls.Add(this.txtVID);
            this.grbUSB.Controls.Add(this.lblVID);
            this.grbUSB.Controls.Add(this.btnConectarUSB);
            this.grbUSB.Controls.Add(this.txtPID);
            this.grbUSB.Controls.Add(this.lblPID);
            this.grbUSB.Location = new System.Drawing.Point(9, 100);
            this.grbUSB.Name = "grbUSB";
            this.grbUSB.Size = new System.Drawing.Size(0xa2, 0x65);
            this.grbUSB.TabIndex = 2;
            this.grbUSB.TabStop = false;
            this.grbUSB.Text = "USB";
            this.txtVID.Enabled = false;
            this.txtVID.Location = new System.Drawing.Point(0x37, 0x2c);
            this.txtVID.Name = "txtVID";
            this.txtVID.Size = new System.Drawing.Size(100, 20);
            this.txtVID.TabIndex = 6;
            this.txtVID.Text = "49745";
            this.lblVID.AutoSize = true;
            this.lblVID.Location = new System.Drawing.Point(7, 0x2f);
            this.lblVID.Name = "lblVID";
            this.lblVID.Size = new System.Drawing.Size(0x1c, 13);
            this.lblVID.TabIndex = 7;
            this.lblVID.Text = "VID:";
            this.btnConectarUSB.Location = new System.Drawing.Point(0x61, 0x44);
            this.btnConectarUSB.Name = "btnConectarUSB";
            this.btnConectarUSB.Size = new System.Drawing.Size(0x3a, 0x17);
            this.btnConectarUSB.TabIndex = 5;
            this.btnConectarUSB.Text = "Conectar";
            this.btnConectarUSB.UseVisualStyleBackColor = true;
            this.btnConectarUSB.Click += new EventHandler(this.btnConectarUSB_Click);
            this.txtPID.Enabled = false;
            this.txtPID.Location = new System.Drawing.Point(0x37, 0x13);
            this.txtPID.Name = "txtPID";
            this.txtPID.Size = new System.Drawing.Size(100, 20);
            this.txtPID.TabIndex = 3;
            this.txtPID.Text = "5893";
            this.lblPID.AutoSize = true;
            this.lblPID.Location = new System.Drawing.Point(7, 0x16);
            this.lblPID.Name = "lblPID";
            this.lblPID.Size = new System.Drawing.Size(0x1c, 13);
            this.lblPID.TabIndex = 4;
            this.lblPID.Text = "PID:";
            this.grbSerial.Controls.Add(this.btnConectarSerial);
            this.grbSerial.Controls.Add(this.txtPorta);
            this.grbSerial.Controls.Add(this.lblPorta);
            this.grbSerial.Location = new System.Drawing.Point(9, 0x13);
            this.grbSerial.Name = "grbSerial";
            this.grbSerial.Size = new System.Drawing.Size(0xa2, 0x4b);
            this.grbSerial.TabIndex = 1;
            this.grbSerial.TabStop = false;
            this.grbSerial.Text = "Serial";
            this.btnConectarSerial.Location = new System.Drawing.Point(0x61, 0x2d);
            this.btnConectarSerial.Name = "btnConectarSerial";
            this.btnConectarSerial.Size = new System.Drawing.Size(0x3a, 0x17);
            this.btnConectarSerial.TabIndex = 5;
            this.btnConectarSerial.Text = "Conectar";
            this.btnConectarSerial.UseVisualStyleBackColor = true;
            this.btnConectarSerial.Click += new EventHandler(this.btnConectarSerial_Click);
            this.txtPorta.Location = new System.Drawing.Point(0x37, 0x13);
            this.txtPorta.Name = "txtPorta";
            this.txtPorta.Size = new System.Drawing.Size(100, 20);
            this.txtPorta.TabIndex = 3;
            this.lblPorta.AutoSize = true;
            this.lblPorta.Location = new System.Drawing.Point(7, 0x16);
            this.lblPorta.Name = "lblPorta";
            this.lblPorta.Size = new System.Drawing.Size(0x23, 13);
            this.lblPorta.TabIndex = 4;
            this.lblPorta.Text = "Porta:";
            this.tabOutrosTestes.Controls.Add(this.grbBicos);
            this.tabOutrosTestes.Controls.Add(this.grbConfiguracoes);
            this.tabOutrosTestes.Controls.Add(this.grbAbastecimentos);
            this.tabOutrosTestes.Controls.Add(this.grbStatus);
            this.tabOutrosTestes.Location = new System.Drawing.Point(4, 0x16);
            this.tabOutrosTestes.Name = "tabOutrosTestes";
            this.tabOutrosTestes.Padding = new System.Windows.Forms.Padding(3);
            this.tabOutrosTestes.Size = new System.Drawing.Size(0x20f, 0x194);
            this.tabOutrosTestes.TabIndex = 1;
            this.tabOutrosTestes.Text = "Outros Testes";
            this.tabOutrosTestes.UseVisualStyleBackColor = true;
            this.grbBicos.Controls.Add(this.btnStatusBico2);
            this.grbBicos.Controls.Add(this.btnStatusTodosBicos);
            this.grbBicos.Controls.Add(this.btPreset);
            this.grbBicos.Controls.Add(this.btnStatusBico1);
            this.grbBicos.Location = new System.Drawing.Point(0x10b, 0xcb);
            this.grbBicos.Name = "grbBicos";
            this.grbBicos.Size = new System.Drawing.Size(0xf4, 0xbc);
            this.grbBicos.TabIndex = 3;
            this.grbBicos.TabStop = false;
            this.grbBicos.Text = "Bombas -> Bicos";
            this.btnStatusBico2.Location = new System.Drawing.Point(0x86, 0x29);
            this.btnStatusBico2.Name = "btnStatusBico2";
            this.btnStatusBico2.Size = new System.Drawing.Size(0x68, 0x17);
            this.btnStatusBico2.TabIndex = 8;
            this.btnStatusBico2.Text = "Get Status Bico 2";
            this.btnStatusBico2.UseVisualStyleBackColor = true;
            this.btnStatusBico2.Click += new EventHandler(this.btnStatusBico2_Click);
            this.btnStatusTodosBicos.Location = new System.Drawing.Point(0x2a, 0x56);
            this.btnStatusTodosBicos.Name = "btnStatusTodosBicos";
            this.btnStatusTodosBicos.Size = new System.Drawing.Size(0x9f, 0x17);
            this.btnStatusTodosBicos.TabIndex = 7;
            this.btnStatusTodosBicos.Text = "Get Status Todos Bicos";
            this.btnStatusTodosBicos.UseVisualStyleBackColor = true;
            this.btnStatusTodosBicos.Click += new EventHandler(this.btnStatusTodosBicos_Click);
            this.btPreset.Location = new System.Drawing.Point(0x2a, 0x81);
            this.btPreset.Name = "btPreset";
            this.btPreset.Size = new System.Drawing.Size(0x9f, 0x17);
            this.btPreset.TabIndex = 6;
            this.btPreset.Text = "Preset Valor";
            this.btPreset.UseVisualStyleBackColor = true;
            this.btPreset.Click += new EventHandler(this.btPreset_Click);
            this.btnStatusBico1.Location = new System.Drawing.Point(6, 0x29);
            this.btnStatusBico1.Name = "btnStatusBico1";
            this.btnStatusBico1.Size = new System.Drawing.Size(0x68, 0x17);
            this.btnStatusBico1.TabIndex = 5;
            this.btnStatusBico1.Text = "Get Status Bico 1";
            this.btnStatusBico1.UseVisualStyleBackColor = true;
            this.btnStatusBico1.Click += new EventHandler(this.btnStatusBico1_Click);
            this.grbConfiguracoes.Controls.Add(this.btnConfigSMTP);
            this.grbConfiguracoes.Location = new System.Drawing.Point(0x10b, 6);
            this.grbConfiguracoes.Name = "grbConfiguracoes";
            this.grbConfiguracoes.Size = new System.Drawing.Size(0xf4, 0xbc);
            this.grbConfiguracoes.TabIndex = 2;
            this.grbConfiguracoes.TabStop = false;
            this.grbConfiguracoes.Text = "Configurações";
            this.btnConfigSMTP.Location = new System.Drawing.Point(0x2a, 0x2b);
            this.btnConfigSMTP.Name = "btnConfigSMTP";
            this.btnConfigSMTP.Size = new System.Drawing.Size(0x9f, 0x17);
            this.btnConfigSMTP.TabIndex = 6;
            this.btnConfigSMTP.Text = "Get Config. SMTP";
            this.btnConfigSMTP.UseVisualStyleBackColor = true;
            this.btnConfigSMTP.Click += new EventHandler(this.btnConfigSMTP_Click);
            this.grbAbastecimentos.Controls.Add(this.btnAbsPAF);
            this.grbAbastecimentos.Location = new System.Drawing.Point(6, 0xcb);
            this.grbAbastecimentos.Name = "grbAbastecimentos";
            this.grbAbastecimentos.Size = new System.Drawing.Size(0xf4, 0xbc);
            this.grbAbastecimentos.TabIndex = 1;
            this.grbAbastecimentos.TabStop = false;
            this.grbAbastecimentos.Text = "Abastecimentos";
            this.btnAbsPAF.Location = new System.Drawing.Point(0x24, 0x29);
            this.btnAbsPAF.Name = "btnAbsPAF";
            this.btnAbsPAF.Size = new System.Drawing.Size(0x9f, 0x17);
            this.btnAbsPAF.TabIndex = 4;
            this.btnAbsPAF.Text = "Get Abastecimentos PAFECF";
            this.btnAbsPAF.UseVisualStyleBackColor = true;
            this.btnAbsPAF.Click += new EventHandler(this.btnAbsPAF_Click);
            this.grbStatus.Controls.Add(this.btnVersaoHardware);
            this.grbStatus.Controls.Add(this.btnTestarComunicacao);
            this.grbStatus.Location = new System.Drawing.Point(6, 6);
            this.grbStatus.Name = "grbStatus";
            this.grbStatus.Size = new System.Drawing.Size(0xf4, 0xbc);
            this.grbStatus.TabIndex = 0;
            this.grbStatus.TabStop = false;
            this.grbStatus.Text = "Status";
            this.btnVersaoHardware.Location = new System.Drawing.Point(0x24, 0x55);
            this.btnVersaoHardware.Name = "btnVersaoHardware";
            this.btnVersaoHardware.Size = new System.Drawing.Size(0x9f, 0x17);
            this.btnVersaoHardware.TabIndex = 4;
            this.btnVersaoHardware.Text = "Get Versão Hardware";
            this.btnVersaoHardware.UseVisualStyleBackColor = true;
            this.btnVersaoHardware.Click += new EventHandler(this.btnVersaoHardware_Click);
            this.btnTestarComunicacao.Location = new System.Drawing.Point(0x24, 0x2b);
            this.btnTestarComunicacao.Name = "btnTestarComunicacao";
            this.btnTestarComunicacao.Size = new System.Drawing.Size(0x9f, 0x17);
            this.btnTestarComunicacao.TabIndex = 3;
            this.btnTestarComunicacao.Text = "Communication Test";
            this.btnTestarComunicacao.UseVisualStyleBackColor = true;
            this.btnTestarComunicacao.Click += new EventHandler(this.btnTestarComunicacao_Click);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(0x22b, 0x1bc);
            base.Controls.Add(this.tabControl1);
            base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            base.MaximizeBox = false;
            base.Name = "Home";
            this.Text = "Exemplo C#";
            base.Load += new EventHandler(this.Home_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabComunicacao.ResumeLayout(false);
            this.grbPoolRelogio.ResumeLayout(false);
            this.grbPoolRelogio.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.grbFirmware.ResumeLayout(false);
            this.grbFirmware.PerformLayout();
            this.grbComunicacao.ResumeLayout(false);
            this.grbTCPIP.ResumeLayout(false);
            this.grbTCPIP.PerformLayout();
            this.grbUSB.ResumeLayout(false);
            this.grbUSB.PerformLayout();
            this.grbSerial.ResumeLayout(false);
            this.grbSerial.PerformLayout();
            this.tabOutrosTestes.ResumeLayout(false);
            this.grbBicos.ResumeLayout(false);
            this.grbConfiguracoes.ResumeLayout(false);
            this.grbAbastecimentos.ResumeLayout(false);
            this.grbStatus.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Fetches one fueling record and shows the nozzle number, the three amounts, the nozzle's
        /// two Encerrante readings, the date, four card addresses, the record's own address and its
        /// status.
        /// </summary>
        private void btnAbsPAF_Click(object sender, EventArgs e)
        {
            try
            {
                // This text is shown when GetAbsPAFECF returns null. Otherwise it is replaced by
                // the record laid out with tabs, with amounts to two decimals and the date as
                // dd/MM/yyyy HH:mm:ss.
                string mensagem = "Nenhum abastecimento.";
                Abastecimento abastecimentoPAFECF = this.exemplo.GetAbsPAFECF();
                if (abastecimentoPAFECF != null)
                {
                    mensagem = string.Format("Bico:\t\t{0}\nValor Abast.:\t{1:N2}\nLitros Abast:\t{2:N2}\nValor Uni:\t\t{3:N2}\nIni. Litros:\t\t{4}\nEnc. Litros:\t{5}\nData:\t\t{6:dd/MM/yyyy HH:mm:ss}\nFuncionário:\t{7}\nCliente:\t\t{8}\nVeículo:\t\t{9}\nMotorista:\t\t{10}\nEndereço:\t\t{11}\nStatus:\t\t{12}", new object[] { abastecimentoPAFECF.Bico.Numero, abastecimentoPAFECF.ValorAbastecido, abastecimentoPAFECF.LitrosAbastecidos, abastecimentoPAFECF.ValorPorLitro, abastecimentoPAFECF.Bico.EncerranteLitroInicial, abastecimentoPAFECF.Bico.EncerranteLitro, abastecimentoPAFECF.DataHora, abastecimentoPAFECF.CartaoFuncionario.Endereco, abastecimentoPAFECF.CartaoCliente.Endereco, abastecimentoPAFECF.CartaoVeiculo.Endereco, abastecimentoPAFECF.CartaoMotorista.Endereco, abastecimentoPAFECF.Endereco, abastecimentoPAFECF.Status.ToString() });
                }
                MessageBox.Show(mensagem, "Abastecimento PAFECF");
            }
            catch (Exception exception)
            {
                // Only the stack trace is shown, not the exception message. The same pattern is
                // used in every handler below.
                MessageBox.Show(exception.StackTrace);
            }
        }

        /// <summary>
        /// The port text is passed as typed. This call has no try/catch like the query handlers, so
        /// an exception from Exemplo reaches the form's unhandled-exception handling.
        /// </summary>
        private void btnConectarSerial_Click(object sender, EventArgs e)
        {
            this.exemplo.SetComunicacaoSerial(this.txtPorta.Text);
        }

        private void btnConectarTCP_Click(object sender, EventArgs e)
        {
            // All six values go to Exemplo with no validation here. DHCP is passed as a flag
            // together with the address fields, and those fields are sent whatever the flag is set
            // to.
            this.exemplo.SetComunicacaoTCP(this.txtIP.Text, this.txtPortaTCP.Text, this.txtMascara.Text, this.txtDNS.Text, this.txtGateway.Text, this.chbDHCP.Checked);
        }

        /// <summary>
        /// Like the other connect buttons, this call is not wrapped in a try/catch.
        /// </summary>
        private void btnConectarUSB_Click(object sender, EventArgs e)
        {
            // The VID and PID boxes are disabled, and their text is not passed to this call.
            this.exemplo.SetComunicacaoUSB();
        }

        /// <summary>
        /// Sends the file named in the path box, passed as typed, even when it is empty.
        /// </summary>
        private void btnEnviarFirmware_Click(object sender, EventArgs e)
        {
            try
            {
                this.exemplo.SendPacoteFirmwareTest(this.txtCaminhoFirmware.Text);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        /// <summary>
        /// Takes no input from the form, so running it depends only on what exemplo already holds.
        /// </summary>
        private void btnExecuteFirmware_Click(object sender, EventArgs e)
        {
            try
            {
                this.exemplo.ExecuteFirmwareTest();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        /// <summary>
        /// Both this button and Enviar read the same path box, so editing the box between the two
        /// clicks gives each call a different path.
        /// </summary>
        private void btnStartFirmware_Click(object sender, EventArgs e)
        {
            try
            {
                this.exemplo.StartGravacaoFirmwareTest(this.txtCaminhoFirmware.Text);
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        private void btnStopFirmware_Click(object sender, EventArgs e)
        {
            try
            {
                this.exemplo.StopGravacaoFirmwareTest();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        private void btnTestarComunicacao_Click(object sender, EventArgs e)
        {
            try
            {
                // The result is shown through its ToString text under a fixed caption.
                MessageBox.Show(this.exemplo.TestarComunicacaoTest().ToString(), "Communication Test");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        /// <summary>
        /// This matches btnStatusBico2_Click except for nozzle number 1 and the caption, so any
        /// change to the message layout has to be made in both.
        /// </summary>
        private void btnStatusBico1_Click(object sender, EventArgs e)
        {
            try
            {
                // When the nozzle query returns null, an empty message box is still shown.
                string mensagem = "";
                Bico bico = this.exemplo.GetStatusBico(1);
                if (bico != null)
                {
                    mensagem = string.Format("Status:\t{0}\nCartão:\t{1}", bico.Status.ToString(), bico.Cartao.Codigo);
                }
                MessageBox.Show(mensagem, "Status Bico 1");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        private void btnConfigSMTP_Click(object sender, EventArgs e)
        {
            try
            {
                SConfiguracaoEmail configuracaoSMTP = this.exemplo.GetConfiguracaoServidorSMTPTest();
                // No null check is made on the returned configuration before its fields are read.
                MessageBox.Show(string.Format("Servidor: {0}\nPorta: {1}", configuracaoSMTP.Endereco, configuracaoSMTP.Porta), "Servidor SMTP");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        /// <summary>
        /// Shows the controller's serial number, application firmware and protocol. An empty box
        /// means the query returned null.
        /// </summary>
        private void btnVersaoHardware_Click(object sender, EventArgs e)
        {
            try
            {
                string mensagem = "";
                Concentrador concentrador = this.exemplo.GetVersaoConcentradorTest();
                if (concentrador != null)
                {
                    mensagem = string.Format("Número Série:\t{0}\nVersão Firmware:\t{1}\nVersão Protocolo:\t{2}", concentrador.NumeroSerie, concentrador.FirmwareAplicativo, concentrador.Protocolo);
                }
                MessageBox.Show(mensagem, "Hardware");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        private void btnStatusTodosBicos_Click(object sender, EventArgs e)
        {
            try
            {
                string mensagem = "";
                // A null result leaves mensagem empty, so the box that follows shows no text.
                string statusTodosBicos = this.exemplo.GetStatusTodosBicos();
                if (statusTodosBicos != null)
                {
                    mensagem = statusTodosBicos;
                    // A result of 32 characters or fewer is shown as it is. A longer one is broken
                    // into lines of 32: 70 characters give lines of 32, 32 and 6.
                    if (statusTodosBicos.Length > 0x20)
                    {
                        // primeiro keeps a line break from being added before the first chunk.
                        bool primeiro = true;
                        mensagem = "";
                        while (true)
                        {
                            if (!primeiro)
                            {
                                mensagem = mensagem + "\n";
                            }
                            // Each chunk is at most 32 characters. On the last pass it is the
                            // whole remainder, for example 6 characters after 32 and 32 have been
                            // taken from 70.
                            string linha = (statusTodosBicos.Length >= 0x20) ? statusTodosBicos.Substring(0, 0x20) : statusTodosBicos;
                            mensagem = mensagem + linha;
                            primeiro = false;
                            // The last chunk ends the loop, so 64 characters give two lines and
                            // no empty one after them.
                            if (statusTodosBicos.Length <= 0x20)
                            {
                                break;
                            }
                            // Drops the chunk just appended.
                            statusTodosBicos = statusTodosBicos.Substring(linha.Length);
                        }
                    }
                }
                MessageBox.Show(mensagem, "Status Todos Bicos");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        /// <summary>
        /// Same as the nozzle 1 handler, with 2 in place of 1.
        /// </summary>
        private void btnStatusBico2_Click(object sender, EventArgs e)
        {
            try
            {
                string mensagem = "";
                Bico bico = this.exemplo.GetStatusBico(2);
                if (bico != null)
                {
                    mensagem = string.Format("Status:\t{0}\nCartão:\t{1}", bico.Status.ToString(), bico.Cartao.Codigo);
                }
                MessageBox.Show(mensagem, "Status Bico 2");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        private void btPreset_Click(object sender, EventArgs e)
        {
            try
            {
                // Always presets nozzle "1" with the fixed value 100.0, and shows the returned
                // result as text.
                MessageBox.Show(this.exemplo.Preset("1", 100.0).ToString(), "Preset");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        private void Home_Load(object sender, EventArgs e)
        {
            Version version = Assembly.GetEntryAssembly().GetName().Version;
            this.Text = string.Format("Exemplo Quadatix C# v.{0}.{1}.{2}", version.Major, version.Minor, version.Build);
        }

        /// <summary>
        /// Both timer and PoolRelogio raise this handler on the UI thread, so txtPoolRelogio can be
        /// updated directly without Invoke.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The read happens on every tick, including ticks whose result is then skipped
                // below.
                DateTime dataHora = this.exemplo.GetRelogioConcentradorTest();
                // A reading is skipped when it is the default DateTime, whatever the culture.
                if (dataHora != default(DateTime))
                {
                    // Each reading is appended, so the text grows until the refresh button clears
                    // it.
                    this.txtPoolRelogio.Text = this.txtPoolRelogio.Text + string.Format("Data :{0}. \r\n", dataHora);
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        /// <summary>
        /// Stops further ticks. Readings already in the box stay until refresh clears them.
        /// </summary>
        private void tsbPause_Click(object sender, EventArgs e)
        {
            this.timer.Stop();
        }

        /// <summary>
        /// Clears only the shown readings and neither stops nor restarts polling, so new readings
        /// keep arriving if the timer is running.
        /// </summary>
        private void tsbRefresh_Click(object sender, EventArgs e)
        {
            this.txtPoolRelogio.Text = string.Empty;
        }

        /// <summary>
        /// No time value is taken from the form. The call goes to exemplo with no arguments.
        /// </summary>
        private void tsbSetRelogio_Click(object sender, EventArgs e)
        {
            try
            {
                this.exemplo.SetRelogioConcentradorTest();
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.StackTrace);
            }
        }

        /// <summary>
        /// Clicking this again while polling runs still leaves one timer ticking once a second,
        /// because the Tick handler was subscribed only once in the constructor.
        /// </summary>
        private void tsbStart_Click(object sender, EventArgs e)
        {
            this.timer.Start();
        }
    }
}
