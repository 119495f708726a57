// The scripts of the search pages (Default.aspx and the result page that Search/Main.cs writes).

// The form is sent: a note asks the user to wait while the engines are asked.
function ToSearch() {
	var loading = document.getElementById("loading");
	if (loading) {
		loading.innerHTML = "正在检索，请稍候……";
	}
	return true;
}

// Shows or hides one block of similar hits.
function ViewSameReco(id) {
	var block = document.getElementById(id);
	if (block) {
		block.style.display = block.style.display == "none" ? "block" : "none";
	}
}

// Shows (true) or hides (false) every block of similar hits.
function ViewAllSame(show) {
	var divs = document.getElementsByTagName("div");
	for (var i = 0; i < divs.length; i++) {
		if (divs[i].className == "SDI") {
			divs[i].style.display = show ? "block" : "none";
		}
	}
}

function NoDataAlert() {
	alert("该搜索引擎没有返回结果，或访问超时。");
}

// Called by setKeyword.aspx with Sogou's related keywords: each becomes a link that searches it.
function SetKeyword(keywords) {
	var links = "";
	for (var i = 0; keywords && i < keywords.length; i++) {
		if (keywords[i] != "") {
			links += " <a href=\"javascript:void(0)\" onclick=\"return SearchKeyword(this);\">"
				+ keywords[i].replace(/&/g, "&amp;").replace(/</g, "&lt;") + "</a>";
		}
	}
	var view = document.getElementById("table4");
	if (links == "" || !view) {
		return;
	}
	var related = document.createElement("div");
	related.id = "related";
	related.className = "KeywordView";
	related.innerHTML = "相关搜索：" + links;
	view.parentNode.insertBefore(related, view.nextSibling);
}

// The form sends the keyword in the page's own encoding (gb2312), as a typed keyword is sent.
function SearchKeyword(link) {
	var form = document.forms["dravaria"];
	form.k.value = link.innerText || link.textContent;
	ToSearch();
	form.submit();
	return false;
}

// The ad slot: a plain stand-in for the ad service, which is not rebuilt here; it shows nothing.
function ShowResultRightAdv() {
}

// On a result page, setKeyword.aspx is asked for the keyword's related keywords in a hidden frame,
// with the keyword encoded as this page's own address carries it.
window.onload = function () {
	var k = /[?&]k=([^&#]*)/.exec(location.search);
	if (k && k[1] != "" && document.getElementById("table4")) {
		var frame = document.createElement("iframe");
		frame.style.display = "none";
		frame.src = "setKeyword.aspx?k=" + k[1];
		document.body.appendChild(frame);
	}
};
