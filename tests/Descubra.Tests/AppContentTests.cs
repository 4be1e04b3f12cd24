// The content screens (jobs 8 to 16): county, parish, information, highlights, places and interest points, run on the device stand-in.
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Descubra.Tests
{
	public class AppContentTests : DeviceRunner
	{
		/// <summary>
		/// Prefix that every share step's chooser intent must start with. Callers append the
		/// screen's word and a space, so the shared address has to end exactly there.
		/// </summary>
		const string Share = "intent: android.intent.action.CHOOSER INTENT={android.intent.action.SEND http://teldalia.example/";

		/// <summary>
		/// Asserts that each part occurs somewhere in the screen dump. With no parts it passes
		/// without checking anything.
		/// </summary>
		static void Has(string screen, params string[] parts)
		{
			foreach (var p in parts)
				Assert.Contains(p, screen);
		}

		/// <summary>
		/// Captures the text of each list row printed as exactly two spaces, a bracketed index and
		/// a space. Lines indented more deeply, as the drawer's entries are, do not match, so
		/// drawer items never count as rows.
		/// </summary>
		static string[] Rows(string screen) => Regex.Matches(screen, @"^  \[\d+\] (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

		/// <summary>
		/// Captures the label of each line that starts with "[button] ", in screen order. Comparing
		/// these arrays therefore checks the order of the buttons as well.
		/// </summary>
		static string[] Buttons(string screen) => Regex.Matches(screen, @"^\[button\] (.*)$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();

		/// <summary>Opens a kind of place of one parish, then of all, the place at row, and taps the buttons in turn.</summary>
		string[] Place(string menu, string parish, string list, int row, params string[] buttons) =>
			Run(new[] { "tap Abrir menu", "tap " + menu, "tap " + parish, "tap Abrir menu", "tap Todas", "item " + list + " " + row }.Concat(buttons.Select(b => "tap " + b)).ToArray());

		/// <summary>Checks a place's lists, its detail, the intents of its buttons and that its last button (Mapa) opens the map at the place.</summary>
		static void CheckPlace(string[] s, string first, int all, string[] detail, string[] buttons, string coords, params string[] intents)
		{
			// Screens are indexed by step. s[0] is the start, s[3] the parish list after its tap,
			// s[5] the "Todas" list, s[6] the place's detail, and s[7] onwards one screen per
			// button tap in Place's order. The parish list must hold exactly one row, the given
			// one.
			Assert.Equal(new[] { first }, Rows(s[3]));
			// Only the count of the all-parishes list is checked, not its rows.
			Assert.Equal(all, Rows(s[5]).Length);
			Has(s[6], detail);
			// On screen, Mapa comes before "Ir para...". Callers tap Mapa last, so its map screen
			// is s.Last() and the intent screens all come before it.
			Assert.Equal(buttons, Buttons(s[6]));
			for (int i = 0; i < intents.Length; i++)
				Assert.Contains("intent: android.intent.action." + intents[i] + "\n", s[7 + i]);
			// Mapa shows the map centred on the place at zoom 17, at the same coordinates as the
			// geo: query of "Ir para...".
			Has(s.Last(), "title \"Mapa\"", "camera " + coords + " zoom 17");
		}

		[Fact]
		public void CountyScreensShowRichTextAtTheChosenFontSizeAndShareTheirUrl()
		{
			// Spinner index 5 is 20sp, where index 0 (15sp) is the default, so every rich-text
			// line below must end in "(20sp)". "Voltar" leaves the settings submenu before
			// Concelho is opened.
			var s = Run("tap Abrir menu", "tap Definições", "tap Tamanho da letra", "select fontsizeSpinner 5", "tap Abrir menu", "tap Voltar",
				"tap Concelho", "tap História", "option share", "tap Abrir menu", "tap Caracterização", "option share");
			// s[8] is História after the eighth step. The page mixes rich text, an image and an
			// embedded video.
			Has(s[8], "title \"História\"", "Uma vila antiga (20sp)\n", "Teldalia recebeu foral no século XIII e cresceu à volta do castelo. (20sp)\n",
				"As feiras do queijo trouxeram mercadores de toda a região. (20sp)\n", "[image] http://content-api.example/files/history.jpg",
				"web http://video.example/embed/teldalia?showinfo=0");
			// Both county pages share an address ending in "county".
			Has(s[9], Share + "county ");
			Has(s[11], "title \"Caracterização\"", "Serra e rio (20sp)\n", "O concelho tem três freguesias entre a serra e o rio Lira. (20sp)\n",
				"[image] http://content-api.example/files/county.jpg");
			Has(s[12], Share + "county ");
		}

		[Fact]
		public void ParishShowsItsDescription()
		{
			var s = Run("tap Abrir menu", "tap Freguesias", "tap Vale Sereno");
			// With no font change, the rich text is drawn at the default 15sp.
			Has(s[3], "title \"Freguesia\"", "A freguesia do vale (15sp)\n", "Sede do concelho, com o castelo e o mercado. (15sp)\n", "[image] http://content-api.example/files/p1.jpg");
		}

		[Fact]
		public void InformationShowsItsTextAndSharesItsUrl()
		{
			var s = Run("tap Abrir menu", "tap Informações", "option share");
			Has(s[2], "title \"Informações\"", "Posto de turismo (15sp)\n", "Praça do Mercado, aberto das 9h às 17h. (15sp)\n", "+351 200 000 000 (15sp)\n",
				"[image] http://content-api.example/files/info.jpg");
			// The information screen shares an address ending in "info".
			Has(s[3], Share + "info ");
		}

		[Fact]
		public void HighlightsListOpensDetailsAndSeeMoreOpensTheRelatedEventOrImage()
		{
			// s[2] is the list, s[3] the first detail, s[5] the second detail and s[6] what its
			// "Ver mais" opens. Two backs lead back to the list, so s[9] is the third detail and
			// s[10] what its "Ver mais" opens.
			var s = Run("tap Abrir menu", "tap Destaques", "item highlightsList 0", "back", "item highlightsList 1", "tap Ver mais", "back", "back", "item highlightsList 2", "tap Ver mais");
			Assert.Equal(new[] { "Bem-vindo a Teldalia | Serra, rio e castelo", "Festival de Música | Três noites em Monte Lira", "O castelo | Ao pôr do sol" }, Rows(s[2]));
			Has(s[3], "detailImageView: [image] http://content-api.example/files/h71.jpg", "titleTextView: Bem-vindo a Teldalia", "subtitleTextView: Serra, rio e castelo",
				"Descubra as três freguesias do concelho.");
			// The first highlight has nothing related, so it offers no "Ver mais" button.
			Assert.DoesNotContain("Ver mais", s[3]);
			Has(s[5], "titleTextView: Festival de Música", "Ver mais");
			// The second highlight's related item is an agenda event, shown in the agenda's
			// detail.
			Has(s[6], "agendaTitle: Festival de Música da Lira");
			Has(s[9], "titleTextView: O castelo", "[image] http://content-api.example/files/g51.jpg");
			// The third highlight's related item is a gallery image, shown by its name.
			Has(s[10], "name: Castelo ao pôr do sol");
		}

		[Fact]
		public void EateriesOfAParishAndAllAndAnEateryWithItsButtons()
		{
			var s = Place("Restauração", "Vale Sereno", "eateryListView", 0, "Ligar", "E-mail", "Site", "Ir para...", "Mapa");
			// Three eateries appear across all parishes. The four intents belong to Ligar, E-mail,
			// Site and "Ir para...", in tap order.
			CheckPlace(s, "Tasca do Moinho | Rua do Castelo 4, Vale Sereno", 3,
				new[] { "[image] http://content-api.example/files/e11.jpg", "eateryNameText: Tasca do Moinho", "eateryAddressText: Rua do Castelo 4, Vale Sereno", "Cozido e queijo da serra." },
				new[] { "Ligar", "E-mail", "Site", "Mapa", "Ir para..." }, "40.7731,-7.0795",
				"CALL tel:+351 200 000 011", "SEND type=message/rfc822 EMAIL=moinho@teldalia.example", "VIEW http://moinho.teldalia.example", "VIEW geo:0,0?q=40.7731,-7.0795");
		}

		[Fact]
		public void InnsOfAParishAndAllAndAnInnWithItsButtons()
		{
			// Inns reuse the eateries' list view id, but their detail uses different field names.
			var s = Place("Alojamento", "Monte Lira", "eateryListView", 0, "Ligar", "E-mail", "Site", "Ir para...", "Mapa");
			CheckPlace(s, "Casa da Lira | Rua da Serra 9, Monte Lira", 2,
				new[] { "[image] http://content-api.example/files/i21.jpg", "titleTextView: Casa da Lira", "numberTextView: Rua da Serra 9, Monte Lira", "Turismo rural com seis quartos." },
				new[] { "Ligar", "E-mail", "Site", "Mapa", "Ir para..." }, "40.7911,-7.0622",
				"CALL tel:+351 200 000 021", "SEND type=message/rfc822 EMAIL=casa@teldalia.example", "VIEW http://casalira.teldalia.example", "VIEW geo:0,0?q=40.7911,-7.0622");
		}

		[Fact]
		public void ActivitiesOfAParishAndAllAndAnActivityWithItsButtons()
		{
			// Activities open row 1 of the full list. That activity has no e-mail, so there is no
			// E-mail button and only three intents.
			var s = Place("Atividades", "Ribeira Clara", "ActivityList", 1, "Ligar", "Site", "Ir para...", "Mapa");
			CheckPlace(s, "Canoagem no rio | Cais Velho, Ribeira Clara", 2,
				new[] { "[image] http://content-api.example/files/a32.jpg", "tvActivityName: Canoagem no rio", "tvActivityAddress: Cais Velho, Ribeira Clara", "Descida do rio Lira em canoa." },
				new[] { "Ligar", "Site", "Mapa", "Ir para..." }, "40.7549,-7.0915",
				"CALL tel:+351 200 000 032", "VIEW http://canoas.teldalia.example", "VIEW geo:0,0?q=40.7549,-7.0915");
		}

		[Fact]
		public void ShoppingOfAParishAndAllAndAShopWithItsButtons()
		{
			// Shopping shares the activities' list id and detail field names. The shop has no
			// site, so there is no Site intent.
			var s = Place("Comércio", "Ribeira Clara", "ActivityList", 1, "Ligar", "E-mail", "Ir para...", "Mapa");
			CheckPlace(s, "Olaria Clara | Rua dos Oleiros 7, Ribeira Clara", 2,
				new[] { "[image] http://content-api.example/files/s42.jpg", "tvActivityName: Olaria Clara", "tvActivityAddress: Rua dos Oleiros 7, Ribeira Clara", "Louça de barro feita à mão." },
				new[] { "Ligar", "E-mail", "Mapa", "Ir para..." }, "40.756,-7.089",
				"CALL tel:+351 200 000 042", "SEND type=message/rfc822 EMAIL=olaria@teldalia.example", "VIEW geo:0,0?q=40.756,-7.089");
			// Both the list and the detail keep the "Comércio" title.
			Has(s[3], "title \"Comércio\"");
			Has(s[6], "title \"Comércio\"");
		}

		[Fact]
		public void InterestPointOpensFromTheMapAndFromSearch()
		{
			// The marker opens the interest point at s[3] and two backs follow. Searching for
			// "percurso" then opens the first result at s[9], whose Percurso button (s[10]) and
			// Mapa button (s[11]) are checked.
			var s = Run("tap Abrir menu", "tap Mapa", "marker Castelo de Teldalia", "back", "back", "tap Abrir menu", "tap Pesquisa",
				"type fragmentContentSearch_editText percurso", "item fragmentSearch_list 0", "tap Percurso", "tap Mapa");
			Has(s[3], "title \"Ponto de interesse\"", "[image] http://content-api.example/files/ip81.jpg", "tituloLabel: Castelo de Teldalia", "Muralhas do século XIII com vista para o vale.");
			// The castle has a phone and an e-mail but no site.
			Assert.Equal(new[] { "Ligar", "E-mail", "Mapa", "Ir para..." }, Buttons(s[3]));
			Has(s[9], "tituloLabel: Percurso das Levadas", "Percurso de 8 km ao longo dos canais de rega.");
			// The route offers a Percurso button and no call, mail or site buttons.
			Assert.Equal(new[] { "Percurso", "Mapa", "Ir para..." }, Buttons(s[9]));
			Has(s[10], "intent: android.intent.action.VIEW file://", "tmp82.pdf type=application/pdf");
			Has(s[11], "camera 40.78,-7.07 zoom 17");
		}

		[Fact]
		public void ContentScreensLeftWhileLoadingLeaveNoLoadingIndicator()
		{
			// Each content screen is left with back just after it opens. "wait 1500" gives the
			// abandoned load time to finish before the next step, so anything it does on
			// completion shows on the screen that follows.
			var s = RunLeavingWhileLoading("tap Abrir menu", "tap Concelho", "tap História", "back", "wait 1500", "tap Abrir menu", "tap Voltar", "tap Informações", "back", "wait 1500",
				"tap Abrir menu", "tap Freguesias", "tap Vale Sereno", "back", "wait 1500", "tap Abrir menu", "tap Voltar", "tap Destaques", "back", "wait 1500",
				"tap Abrir menu", "tap Destaques", "wait 1500", "item highlightsList 0", "back", "wait 1500", "tap Abrir menu", "tap Alojamento", "tap Todas", "back", "wait 1500",
				"tap Abrir menu", "tap Todas", "wait 1500", "item eateryListView 0", "back", "wait 1500",
				"tap Abrir menu", "tap Voltar", "tap Comércio", "tap Todas", "back", "wait 1500", "tap Abrir menu", "tap Todas", "wait 1500", "item ActivityList 0", "back", "wait 1500",
				"tap Abrir menu", "tap Voltar", "tap Restauração", "tap Todas", "back", "wait 1500", "tap Abrir menu", "tap Todas", "wait 1500", "item eateryListView 0", "back", "wait 1500",
				"tap Abrir menu", "tap Voltar", "tap Atividades", "tap Todas", "back", "wait 1500", "tap Abrir menu", "tap Todas", "wait 1500", "item ActivityList 0", "back", "wait 1500",
				"tap Abrir menu", "tap Voltar", "tap Mapa", "wait 2000", "marker Castelo de Teldalia", "back", "wait 1500");
			// s[5] follows the first wait: the menu must still be shown after História was left
			// mid-load.
			Has(s[5], "title \"Menu\"");
			// s[26] follows the wait after leaving a highlight's detail. The highlights list it
			// returned to must still be shown.
			Has(s[26], "title \"Destaques\"", "highlightsList");
			// The run ends after leaving an interest point opened from a map marker, and the map
			// must remain.
			Has(s.Last(), "title \"Mapa\"");
		}

		[Fact]
		public void DetailsNotStoredShowNothingWithoutANetwork()
		{
			// This online run stores the full inns list. The next run, without a network, can list
			// the inns but has never stored any inn's detail.
			Run("tap Abrir menu", "tap Alojamento", "tap Todas");
			// The two leading OKs come before the menu is opened. Every later OK follows a screen
			// that cannot load, so s[7] and s[13] are the screens left once the dialog is
			// dismissed.
			var s = RunWith("--offline-network", "tap OK", "tap OK", "tap Abrir menu", "tap Mapa", "tap OK", "marker Castelo de Teldalia", "tap OK",
				"tap Abrir menu", "tap Alojamento", "tap Todas", "tap OK", "item eateryListView 0", "tap OK");
			Has(s[7], "title \"Ponto de interesse\"");
			// After the dialog, the screen shows neither a loading indicator nor the point's
			// content.
			Assert.DoesNotContain("loading_layout", s[7]);
			Assert.DoesNotContain("tituloLabel", s[7]);
			// An inn of the stored list, itself not stored
			Has(s[13], "title \"Alojamento\"");
			Assert.DoesNotContain("loading_layout", s[13]);
			// The inn's detail fields are absent too.
			Assert.DoesNotContain("titleTextView", s[13]);
		}

		[Fact]
		public void ScreensWhoseLoadFailsTellTheUserAndStopLoading()
		{
			// With every request refused the start itself fails, so a first run online stores what it loads (and the eateries).
			Run("tap Abrir menu", "item left_drawer 6", "tap Todas");
			// Drawer rows are chosen by index: 1 highlights, 3 gallery, 4 county (then História),
			// 6 eateries, 10 agenda and 12 settings, whose row 1 is the language screen. Each OK
			// dismisses the failure dialog.
			var s = RunRefused("tap Abrir menu", "item left_drawer 1", "tap OK", "tap Abrir menu", "item left_drawer 3", "tap OK", "tap Abrir menu", "item left_drawer 4",
				"tap História", "tap OK", "tap Abrir menu", "tap Voltar", "item left_drawer 6", "tap Todas", "item eateryListView 0", "tap OK",
				"tap Abrir menu", "tap Voltar", "item left_drawer 10", "tap OK", "tap Abrir menu", "item left_drawer 12", "item left_drawer 1", "select languageSpinner 1");
			Has(s[2], "title \"Destaques\"");
			Has(s[5], "title \"Galeria\"");
			Has(s[9], "title \"História\"");
			// The eateries list comes from the copy stored by the online run, with three rows,
			// even though its request is refused.
			Assert.Contains("eateryListView: list (3)", s[14]);
			Has(s[19], "title \"Agenda\"");
			Has(s[24], "title \"Language\"");
			// s[15] is the eatery detail, which was never stored. The language change at s[24]
			// must show the same dialog.
			foreach (var screen in new[] { s[2], s[5], s[9], s[15], s[19], s[24] })
			{
				Has(screen, "dialog: É necessário estar ligado a internet");
				Assert.DoesNotContain("loading_layout", screen);
			}
		}

		[Fact]
		public void EmptyListsShowTheirMessage()
		{
			// s[3], s[7] and s[11] are the lists of parishes that have nothing of that kind.
			var s = Run("tap Abrir menu", "tap Atividades", "tap Monte Lira", "tap Abrir menu", "tap Voltar", "tap Comércio", "tap Monte Lira",
				"tap Abrir menu", "tap Voltar", "tap Alojamento", "tap Ribeira Clara");
			Has(s[3], "title \"Atividades\"", "tvEmpty: Sem informação disponível.");
			Has(s[7], "tvEmpty: Sem informação disponível.");
			// Inns use their own empty-list view and wording, unlike activities and shopping.
			Has(s[11], "title \"Alojamento\"", "tv_no_eateries: Sem resultados.");
			// An empty list also shows no rows.
			Assert.All(new[] { s[3], s[7], s[11] }, x => Assert.Empty(Rows(x)));
		}

		[Fact]
		public void PlaceWithNoPhoneMailOrSiteOffersOnlyMapAndGoto()
		{
			var s = Run("tap Abrir menu", "tap Restauração", "tap Ribeira Clara", "item eateryListView 0");
			Has(s[4], "eateryNameText: Casa de Pasto Ribeira");
			// This eatery has no phone, e-mail or site, so only the two location buttons remain.
			Assert.Equal(new[] { "Mapa", "Ir para..." }, Buttons(s[4]));
		}

		[Fact]
		public void MapButtonInOfflineModeShowsTheOnlineOnlyDialog()
		{
			// The switch is turned on before the eatery is opened, so s[9] reads the offline copy,
			// whose image path contains "/files/offline".
			var s = Run("tap Abrir menu", "tap Definições", "tap Modo offline", "tap offlineModeSwitch", "tap Abrir menu", "tap Voltar",
				"tap Restauração", "tap Todas", "item eateryListView 0", "tap Mapa", "tap OK");
			Assert.Contains("offlineModeSwitch: [x]", s[4]);
			Has(s[9], "eateryNameText: Tasca do Moinho", "/files/offline");
			// Mapa shows the online-only dialog over the eatery instead of opening the map.
			Has(s[10], "dialog: A secção", "eateryNameText: Tasca do Moinho");
			Assert.DoesNotContain("map (", s[10]);
			// OK only dismisses the dialog.
			Assert.DoesNotContain("dialog:", s[11]);
		}
	}
}
